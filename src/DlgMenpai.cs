using System;
using Game.Config;
using DraroTia;
using Swift;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 门派: wine shop, market, upgrade and skill list, each with its own red dot.
/// </summary>
public class DlgMenpai : MonoBehaviour
{
    private UICtrlPair cp;

    private void Awake()
    {
        cp = GetComponent<UICtrlPair>();
        BindFeature(cp, "WineBtn", "wineKnown", GlobalConst.WineShopUnlock, "酒馆", () => DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle), SetData);
        BindFeature(cp, "MarketBtn", "marketKnown", GlobalConst.MarketUnlock, "集市", () => DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Middle), SetData);
        BindFeature(cp, "UpgradeBtn", "upgradeKnown", GlobalConst.UpgradeUnlock, "进阶", () => DlgMgr.Instance.ShowDlg("HeroRankUpDlg", DlgGroup.Middle), SetData);
        cp.GetCtrlComponent<Button>("SkillBtn").onClick.AddListener(() =>
        {
            DlgMgr.Instance.ShowDlg("SkillListDlg", DlgGroup.Middle).GetComponent<SkillListDlg>().SetData();
        });
    }

    public void SetData()
    {
        ShowDot(cp, "WineBtn", "wineKnown", GlobalConst.WineShopUnlock);
        ShowDot(cp, "MarketBtn", "marketKnown", GlobalConst.MarketUnlock);
        ShowDot(cp, "UpgradeBtn", "upgradeKnown", GlobalConst.UpgradeUnlock);
        RefreshData();
    }

    /// <summary>
    /// The skill list's dot stays on while any listed skill is still unchecked.
    /// </summary>
    public void RefreshData()
    {
        bool dot = false;
        foreach (Skill skill in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (!skill.priv && !skill.IsCheck) dot = true;
        }
        cp.GetCtrl("SkillBtn").transform.Find("redpoint").gameObject.SetActive(dot);
    }

    /// <summary>
    /// A feature's dot shows once the main stage reaches its unlock and it was never opened, as
    /// MainDlg.DealRedPoint counts it.
    /// </summary>
    public static void ShowDot(UICtrlPair cp, string btn, string key, int unlock)
    {
        bool show = !RedPointMgr.Instance.CheckKnown(key) && PlayerMgr.Instance.Player.Profile.MainStage >= unlock;
        cp.GetCtrl(btn).transform.Find("redpoint").gameObject.SetActive(show);
    }

    /// <summary>
    /// A locked feature only tells which stage unlocks it; opening one marks it known, then the
    /// panel's dots are redrawn.
    /// </summary>
    public static void BindFeature(UICtrlPair cp, string btn, string key, int unlock, string name, Action open, Action redraw)
    {
        cp.GetCtrlComponent<Button>(btn).onClick.AddListener(() =>
        {
            if (PlayerMgr.Instance.Player.Profile.MainStage < unlock)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format("完成{0}可解锁【{1}】", ConfigHelper.GetLevelName(unlock), name));
                return;
            }
            RedPointMgr.Instance.SetKnown(key);
            open();
            redraw();
        });
    }
}
