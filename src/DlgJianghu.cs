using Game.Config;
using Swift;
using UnityEngine;

/// <summary>
/// 江湖: the tower and the training, with the red dots and locks DlgMenpai uses.
/// </summary>
public class DlgJianghu : MonoBehaviour
{
    private UICtrlPair cp;

    private void Awake()
    {
        cp = GetComponent<UICtrlPair>();
        DlgMenpai.BindFeature(cp, "TowerBtn", "towerKnown", GlobalConst.ForceShowUnlock, "爬塔", OpenTower, SetData);
        DlgMenpai.BindFeature(cp, "TrainBtn", "trainKnown", GlobalConst.TrainUnlock, "试炼", () => DlgMgr.Instance.ShowDlg("TrialDlg", DlgGroup.Middle), SetData);
    }

    public void SetData()
    {
        DlgMenpai.ShowDot(cp, "TowerBtn", "towerKnown", GlobalConst.ForceShowUnlock);
        DlgMenpai.ShowDot(cp, "TrainBtn", "trainKnown", GlobalConst.TrainUnlock);
    }

    /// <summary>
    /// The tower goes straight to team selection for its next stage, as WinPanel does.
    /// </summary>
    private void OpenTower()
    {
        int stage = ConfigMgr.Instance.GetTowerNextStage(PlayerMgr.Instance.Player.Profile.TowerStage);
        StageInfo info = ConfigMgr.Instance.GetStageInfo(stage);
        if (info == null)
        {
            MsgBoxMgr.Instance.ShowTipMessage("已通关全部塔层");
            return;
        }
        DlgMgr.Instance.ShowDlg("TeamDlg", DlgGroup.Middle).GetComponent<TeamDlg>().SetData(info);
    }
}
