/*
 * Drives the defeat panel. Awake wires its buttons once, and SetData records which kind of stage
 * was lost and refreshes the red point. The buttons close SummaryDlg and lead to upgrading,
 * leveling or a retry. The retry button reads the stage kind saved by SetData to pick the next
 * stage, and the leveling button marks the "LoseBat" red point as seen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift;
using Swift.Lib;
using Game;
using DraroTia;
using Game.Config;
using DraroTia.Battle;

public class LosePanel : MonoBehaviour
{
    /// <summary>
    /// Kept as a field because both the leveling button's listener and SetData toggle it. It is
    /// assigned in Awake, so Awake must run before SetData.
    /// </summary>
    GameObject redP;

    int stageType;

    // Use this for initialization
    void Awake()
    {
        UICtrlPair uiKV = GetComponent<UICtrlPair>();

        redP = uiKV.GetCtrl("RedP");

        // 英雄进阶
        Button HeroQualityBtn = uiKV.GetCtrlComponent<Button>("HeroQualityBtn");
        HeroQualityBtn.onClick.AddListener(() =>
        {
            // Blocked while main stage progress is below GlobalConst.UpgradeUnlock. A tip names
            // that level's configured name, and SummaryDlg stays open.
            if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.UpgradeUnlock)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format("完成{0}可解锁【进阶】", ConfigHelper.GetLevelName(GlobalConst.UpgradeUnlock)));
                return;
            }
            DlgMgr.Instance.HideDlg("SummaryDlg");
            DlgMgr.Instance.ShowDlg("HeroRankUpDlg", DlgGroup.Middle);
        });

        // 英雄培养
        Button HeroLvBtn = uiKV.GetCtrlComponent<Button>("HeroLvBtn");
        HeroLvBtn.onClick.AddListener(() =>
        {
            DlgMgr.Instance.HideDlg("SummaryDlg");
            DlgMgr.Instance.HideDlg("TowerDlg");

            EventSystemManager.Instance.Execute("OpenHeroDlg");

            // Only the first press marks the point as seen. The active state is then re-read from
            // RedPointMgr rather than simply hidden.
            if (!RedPointMgr.Instance.CheckKnown("LoseBat"))
            {
                RedPointMgr.Instance.SetKnown("LoseBat");

                redP.SetActive(!RedPointMgr.Instance.CheckKnown("LoseBat"));
            }
        });

        Button HeroTeamBtn = uiKV.GetCtrlComponent<Button>("HeroTeamBtn");
        HeroTeamBtn.onClick.AddListener(() =>
        {
            DlgMgr.Instance.HideDlg("SummaryDlg");
        });

        // 再挑战一次
        Button AgainBtn = uiKV.GetCtrlComponent<Button>("AgainBtn");
        AgainBtn.onClick.AddListener(() =>
        {
            DlgMgr.Instance.HideDlg("SummaryDlg");

            PlayerData player = PlayerMgr.Instance.Player;

            if (player != null)
            {
                // stageType 1 picks the next main stage and 2 the next tower stage. Any other
                // value leaves stage at 0, and TeamDlg opens only if GetStageInfo returns
                // something for it.
                int stage = 0;
                if (this.stageType == 1)
                    stage = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);
                else if (this.stageType == 2)
                    stage = ConfigMgr.Instance.GetTowerNextStage(player.Profile.TowerStage);

                StageInfo info = Game.Config.ConfigMgr.Instance.GetStageInfo(stage);
                if (info != null)
                {
                    GameObject dlg = DlgMgr.Instance.ShowDlg("TeamDlg", DlgGroup.Middle);
                    TeamDlg dlgInfo = dlg.GetComponent<TeamDlg>();
                    dlgInfo.SetData(info);
                }
            }
        });

        EventTriggerListener.Get(uiKV.GetCtrl("BG")).onPointerClick.AddListener((PointerEventData e) =>
        {
            DlgMgr.Instance.HideDlg("SummaryDlg");
        });
    }

    //战败
    public void SetData(int stageType)
    {
        this.stageType = stageType;

        redP.SetActive(!RedPointMgr.Instance.CheckKnown("LoseBat"));
    }
}
