using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 说明浮窗: a name and a description shown over the tapped object; any tap closes it.
/// </summary>
public class TipDlg : MonoBehaviour
{
    private Transform panel;
    private Text titleTxt;
    private Text descTxt;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        panel = cp.GetCtrlComponent<Transform>("Panel");
        titleTxt = cp.GetCtrlComponent<Text>("TitleTxt");
        descTxt = cp.GetCtrlComponent<Text>("DescTxt");
        // The panel sits inside BG, so a tap on it closes the tip too.
        EventTriggerListener.Get(cp.GetCtrl("BG")).onPointerClick.AddListener(d => gameObject.SetActive(false));
    }

    public void SetData(string title, string desc, Transform anchor)
    {
        titleTxt.text = title;
        descTxt.text = desc;
        if (anchor != null)
        {
            panel.position = anchor.position;
        }
    }
}
