using System;
using UnityEngine;

/// <summary>
/// Tip, OK, OK/Cancel and input boxes: each call shows a new box (prefab UI/MsgBox/...) on top of
/// the dialogs; a tip goes away by itself, the others when a button is pressed.
/// </summary>
public class MsgBoxMgr : Swift.SingleInstance<MsgBoxMgr>
{
    MsgBoxMgr()
    {
    }

    public void ShowTipMessage(string msg)
    {
        Show("TipBox", null, msg, null);
    }

    public void ShowOKMessage(string title, string msg)
    {
        Show("OKBox", title, msg, null);
    }

    public void ShowOKCancelMessage(string title, string msg, Action onOk)
    {
        Show("OKCancelBox", title, msg, onOk);
    }

    public void ShowInputMessage(string title, Action<string> onInput)
    {
        MsgBox box = null;
        box = Show("InputBox", title, null, () => onInput(box.ipfInput.text));
    }

    MsgBox Show(string prefab, string title, string msg, Action onOk)
    {
        GameObject go = DlgMgr.Instance.LoadDlg("MsgBox/" + prefab, DlgMgr.Instance.Root);
        MsgBox box = go.GetComponent<MsgBox>();
        box.SetData(title, msg, onOk);
        return box;
    }
}
