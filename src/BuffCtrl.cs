/*
 * Displays one buff with its icon, remaining rounds and multiple, and shows a tip with the buff's
 * name and description when tapped. SetData looks up the buff config and sets both counters.
 * OnSwitchRound then lowers the displayed round count by one per call.
 */
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

public class BuffCtrl : MonoBehaviour
{
    private Image icon;
    private Text roundTxt;
    private Text multipleTxt;

    private BuffInfo info;
    private int round;

    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.icon = pair.GetCtrlComponent<Image>("Icon");
        this.roundTxt = pair.GetCtrlComponent<Text>("RoundTxt");
        this.multipleTxt = pair.GetCtrlComponent<Text>("MultipleTxt");
        //Tips
        EventTriggerListener.Get(this.gameObject).onPointerClick.AddListener((data) => {
            if (this.info != null)
            {
                GameObject tipObj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
                TipDlg tip = tipObj.GetComponent<TipDlg>();
                tip.SetData(this.info.name, "描述：" + this.info.desc, this.icon.transform);
            }
        });
    }

    public void SetData(int id, int multiple, int round)
    {
        this.round = round;
        this.info = ConfigMgr.Instance.GetBuffInfo(id);
        // An unknown id keeps the previous sprite and sets info to null, so taps stop showing a
        // tip; both numbers are still updated.
        if(this.info != null)
        {
            this.icon.sprite = IconMgr.GetBuff(this.info.icon);
        }
        this.roundTxt.text = round.ToString();
        this.multipleTxt.text = multiple.ToString();
    }

    public void OnSwitchRound()
    {
        // Decrements before formatting, so a buff set with 3 rounds shows 2 after one call.
        this.roundTxt.text = (--this.round).ToString();
    }
}
