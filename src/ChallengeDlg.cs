using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挑战: the next main stage, redrawn whenever the main stage changes; its button opens the stage
/// details.
/// </summary>
public class ChallengeDlg : MonoBehaviour
{
    private Text stageTxt;
    private Text nameTxt;
    private Button goBtn;
    private StageInfo stageInfo;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        stageTxt = cp.GetCtrlComponent<Text>("StageTxt");
        nameTxt = cp.GetCtrlComponent<Text>("NameTxt");
        goBtn = cp.GetCtrlComponent<Button>("GoBtn");
        goBtn.onClick.AddListener(() =>
        {
            DlgMgr.Instance.ShowDlg("StageViewDlg", DlgGroup.Middle).GetComponent<StageViewDlg>().SetData(stageInfo);
        });
        PlayerMgr.Instance.Player.Profile.AddListener("mstage", OnMainStageChanged);
    }

    private void OnDestroy()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("mstage", OnMainStageChanged);
    }

    private void OnEnable()
    {
        ShowStage();
    }

    private void OnMainStageChanged(object oldval, object newval)
    {
        ShowStage();
    }

    /// <summary>
    /// With every main stage cleared there is nothing to challenge, so the button hides.
    /// </summary>
    private void ShowStage()
    {
        stageInfo = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetMainNextStage(PlayerMgr.Instance.Player.Profile.MainStage));
        goBtn.gameObject.SetActive(stageInfo != null);
        stageTxt.text = stageInfo == null ? string.Empty : stageInfo.process_desc;
        nameTxt.text = stageInfo == null ? "已通关全部关卡" : stageInfo.name;
    }
}
