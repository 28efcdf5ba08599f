/*
 * Lists chat messages as "name：text" lines. Awake subscribes to ChatMgr's change event and
 * OnDestroy unsubscribes. A change redraws the list only while this object is set active
 * (activeSelf, whatever its parents' state).
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 聊天 (prefab "ChatDlg"): one line per message, redrawn when one arrives while it is open.
/// </summary>
public class ChatBigDlg : MonoBehaviour
{
    private Transform lst;
    private GameObject item;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        lst = cp.GetCtrlComponent<Transform>("Lst");
        item = cp.GetCtrl("Item");
        ChatMgr.Instance.onMsgChanged += OnMsgChanged;
    }

    private void OnDestroy()
    {
        ChatMgr.Instance.onMsgChanged -= OnMsgChanged;
    }

    private void OnMsgChanged()
    {
        if (gameObject.activeSelf) ShowData();
    }

    /// <summary>
    /// Rebuilds every line from ChatMgr.Msgs instead of appending one. A replaced history list and
    /// a single push therefore draw the same way. Nothing here redraws on enable, so the opener
    /// calls this method.
    /// </summary>
    public void ShowData()
    {
        GameObjectUtil.ClearChildren(lst);
        foreach (Dbase msg in ChatMgr.Instance.Msgs)
        {
            GameObjectUtil.CreateItem(item, lst).GetComponent<Text>().text = string.Format("{0}：{1}", msg.QueryString("name"), msg.QueryString("text"));
        }
    }
}
