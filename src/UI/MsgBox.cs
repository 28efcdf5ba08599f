using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One message box (fields set in its layout): OK runs the callback and closes, Cancel closes; a
/// box with a life in seconds (the tip) closes by itself when it runs out.
/// </summary>
public class MsgBox : MonoBehaviour
{
    public Text txtTitle;
    public Text txtMsg;
    public InputField ipfInput;
    public Button btnOK;
    public Button btnCancel;
    public float life;

    Action onOk;

    void Awake()
    {
        if (btnOK != null)
            btnOK.onClick.AddListener(OnOK);
        if (btnCancel != null)
            btnCancel.onClick.AddListener(Close);
    }

    public void SetData(string title, string msg, Action onOk)
    {
        if (txtTitle != null)
            txtTitle.text = title;
        if (txtMsg != null)
            txtMsg.text = msg;
        this.onOk = onOk;
    }

    void Update()
    {
        if (life > 0 && (life -= Time.deltaTime) <= 0)
            Close();
    }

    void OnOK()
    {
        Close();
        if (onOk != null)
            onOk();
    }

    void Close()
    {
        Destroy(gameObject);
    }
}
