/*
 * Fills one day's cell from the sign config and the player's profile, then shows exactly one of
 * three overlays: claimed, the claim button, or the waiting text. Awake binds the controls and
 * must run before SetData. The button sends a Sign request for the stored day; events go out only
 * when BonusDlg.ShowReply returns true for the reply.
 */
using Game;
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 签到格: one day's reward and whether it is claimed, claimable or not yet open.
/// </summary>
public class SignItemCtrl : MonoBehaviour
{
    private Text dayTxt;
    private Transform lst;
    private GameObject gotOb;
    private Button getBtn;
    private GameObject waitOb;
    /// <summary>
    /// Set by SetData and sent with the claim; it stays 0 until SetData runs.
    /// </summary>
    private int day;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        dayTxt = cp.GetCtrlComponent<Text>("DayTxt");
        lst = cp.GetCtrlComponent<Transform>("Lst");
        gotOb = cp.GetCtrl("Got");
        getBtn = cp.GetCtrlComponent<Button>("GetBtn");
        waitOb = cp.GetCtrl("WaitTxt");
        getBtn.onClick.AddListener(OnGetBtn);
    }

    public void SetData(int day)
    {
        this.day = day;
        dayTxt.text = string.Format("第{0}天", day);
        SignInfo info = ConfigMgr.Instance.GetSignInfo(day);
        // With no config for this day, the reward list is left unchanged.
        if (info != null) BonusDlg.ShowBonus(lst, info.bonusDic);

        // Bit `day` of Sign marks a claimed day; a day opens once days since registration + 1
        // reaches it, as bnCommonHelper.HasSignReward counts.
        PlayerProfile profile = PlayerMgr.Instance.Player.Profile;
        bool got = (profile.Sign & (1 << day)) != 0;
        int days = TimeUtil.DaysBetweenTwoDateTime(TimeUtil.GetDateTime(profile.RegisterTime), TimeUtil.GetTodayDate(), 0);
        // Example: a player registered today has days = 0, so day 1 is open and day 2 waits.
        bool open = days + 1 >= day;
        gotOb.SetActive(got);
        // A claimed day hides both the button and the waiting text, whether or not the day is
        // open.
        getBtn.gameObject.SetActive(!got && open);
        waitOb.SetActive(!got && !open);
    }

    private void OnGetBtn()
    {
        Dbase args = new Dbase();
        args.Add("day", day);
        GameSession.Instance.SendAsyn((int)RpcCmd.Sign, args, (Dbase res) =>
        {
            if (!BonusDlg.ShowReply(res)) return;
            EventSystemManager.Instance.Execute("RefreshSign");
            EventSystemManager.Instance.Execute("RefreshSignPoint");
        });
    }
}
