/*
 * Rule help dialog that shows one of several prepared explanation panels at a time and also offers
 * a full account reset. Awake looks up the panels and buttons through UICtrlPair. SetData chooses
 * which panel is visible. The reset button leads through a confirmation box to a server call: on
 * success the reply wipes local preferences and quits, and on failure it shows a tip. Closing, by
 * button or by background click, only deactivates the object, so the looked-up references stay
 * valid for the next SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;

public class RuleDlg : MonoBehaviour {

    private GameObject towerOb;
    private GameObject bonusOb;
    private GameObject arenaOb;
    private GameObject resetOb;
    private GameObject lotteryNormOb;
    private GameObject lotteryCampOb;
    private GameObject skillOb;
    private GameObject RankUpOb;
    private GameObject TestDescOb;

    private Button ResetBtn;

    /// <summary>
    /// Awake must run before SetData, because SetData uses the panel references filled here.
    /// </summary>
    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        towerOb = cp.GetCtrl("Tower");
        bonusOb = cp.GetCtrl("Bonus");
        arenaOb = cp.GetCtrl("Arena");
        resetOb = cp.GetCtrl("Reset");
        lotteryNormOb = cp.GetCtrl("LotteryNorm");
        lotteryCampOb = cp.GetCtrl("LotteryCamp");
        skillOb = cp.GetCtrl("Skill");
        RankUpOb = cp.GetCtrl("RankUp");
        TestDescOb = cp.GetCtrl("TestDesc");
        ResetBtn = cp.GetCtrlComponent<Button>("ResetBtn");
        ResetBtn.onClick.AddListener(OnResetBtn);

        Button closeBtn = cp.GetCtrlComponent<Button>("CloseBtn");
        closeBtn.onClick.AddListener(delegate ()
        {
            gameObject.SetActive(false);
        });

        //背景按钮
        EventTriggerListener.Get(cp.GetCtrl("BG")).onPointerClick.AddListener(delegate (UnityEngine.EventSystems.PointerEventData d)
        {
            gameObject.SetActive(false);  //点空白区域关闭
        });

    }

    /// <summary>
    /// Each panel is shown only when ruleType equals its RuleType value, so at most one is active,
    /// and a value that matches none of them hides them all.
    /// </summary>
    public void SetData(int ruleType, params int[] args)
    {
        towerOb.SetActive(ruleType == (int)RuleType.Tower);
        bonusOb.SetActive(ruleType == (int)RuleType.Bonus);
        arenaOb.SetActive(ruleType == (int)RuleType.Arena);
        resetOb.SetActive(ruleType == (int)RuleType.Reset);        
        lotteryNormOb.SetActive(ruleType == (int)RuleType.LotteryNormal);
        lotteryCampOb.SetActive(ruleType == (int)RuleType.LotteryCamp);
        skillOb.SetActive(ruleType == (int)RuleType.Skill);
        RankUpOb.SetActive(ruleType == (int)RuleType.RankUp);
        TestDescOb.SetActive(ruleType == (int)RuleType.Test);
    }    

    private void OnResetBtn()
    {
        MsgBoxMgr.Instance.ShowOKCancelMessage("游戏重开", "确定关闭并开始新的游戏吗？\n<color=red>游戏进度、获得的英雄、装备和资源将会清空！</color>", delegate ()
        {
            AccountReset();
        });
    }
    private void AccountReset()
    {
        Dbase data = new Dbase();
        data.Add("account", ProjectS.Game.Player.Instance.PlayerID);
        data.Add("channel", Global.Chanel);
        // The reply arrives later in ResetCallback, and nothing is changed locally until the
        // server confirms.
        GameSession.Instance.SendAsyn((int)RpcCmd.AccountReset, data, ResetCallback);
    }
    private void ResetCallback(Dbase response)
    {
        if(RpcResponseUtil.IsSuccess(response))
        {            
            PlayerPrefs.DeleteAll();
            Application.Quit();
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage("重置失败！");
        }
    }
}
