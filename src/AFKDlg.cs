/*
 * Shows the idle reward dialog for the player's main stage. Per-minute rates come from the stage's
 * ProductDic, and the accrued rewards are rebuilt from the time since Profile.AFKLastGetTime,
 * capped at GlobalConst.AfkMaxTime. Awake wires the controls once, and each OnEnable picks the
 * stage and redraws. After that, a one-minute countdown keeps redrawing the reward list, and its
 * tick updates the elapsed-time label. Claiming sends an RPC; when the server returns bonuses,
 * they go to BonusDlg and this dialog hides.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DraroTia;
using Swift;
using Swift.Server;

public class AFKDlg : MonoBehaviour {

    Text timeTxt;
    Text moneyTxt;
    Text heroExpTxt;
    Text sectExpTxt;
    GameObject bonusPrefab;
    Transform bonusContent;
    CountDownCtrl cdCtrl;

    /// <summary>
    /// Stage whose production rates and rewards are shown; it is chosen again on every OnEnable.
    /// </summary>
    StageInfo stageInfo;

    void Awake()
    {
        UICtrlPair uiCtrl = GetComponent<UICtrlPair>();
        timeTxt = uiCtrl.GetCtrlComponent<Text>("TimeVal");
        moneyTxt = uiCtrl.GetCtrlComponent<Text>("MoneyVal");
        heroExpTxt = uiCtrl.GetCtrlComponent<Text>("HeroExpVal");
        sectExpTxt = uiCtrl.GetCtrlComponent<Text>("SectExpVal");
        bonusContent = uiCtrl.GetCtrlComponent<Transform>("Lst");

        Button getBtn = uiCtrl.GetCtrlComponent<Button>("GetBtn");
        getBtn.onClick.AddListener(this.OnGetBtn);
        Button backBtn = uiCtrl.GetCtrlComponent<Button>("CloseBtn");
        backBtn.onClick.AddListener(this.OnBackBtn);

        // A click anywhere on the background claims the rewards, the same as the get button.
        EventTriggerListener.Get(uiCtrl.GetCtrl("BG")).onPointerClick.AddListener(
           (PointerEventData d) =>
           {
               OnGetBtn();
           });

        // Each dialog instance owns one countdown, which RefreshProduct rearms every minute.
        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
        bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
    }
    void OnEnable()
    {
        PlayerData pd = PlayerMgr.Instance.Player;
        if (pd == null)
            return;
        // With MainStage 0 no stage is current yet, so the rates of the next stage from config are
        // shown instead.
        if(pd.Profile.MainStage == 0)
        {
            int stage = Game.Config.ConfigMgr.Instance.GetMainNextStage(pd.Profile.MainStage);
            stageInfo = Game.Config.ConfigMgr.Instance.GetStageInfo(stage);
        }
        else
        {
            stageInfo = Game.Config.ConfigMgr.Instance.GetStageInfo(pd.Profile.MainStage);
            
        }
        // Without stage config nothing is redrawn, so the labels and list keep what they showed
        // before.
        if (stageInfo == null)
            return;
        this.ShowBaseInfo();
        this.RefreshProduct();
    }

    void ShowBaseInfo()
    {
        float money = 0;
        // TryGetValue leaves 0 when a key is absent, so a missing product type shows as +0.
        stageInfo.ProductDic.TryGetValue(3, out money);
        moneyTxt.text = string.Format("+{0}/分", money);

        float hero_exp = 0;
        stageInfo.ProductDic.TryGetValue(6, out hero_exp);
        heroExpTxt.text = string.Format("+{0}/分", hero_exp);

        float sect_exp = 0;
        stageInfo.ProductDic.TryGetValue(5, out sect_exp);
        sectExpTxt.text = string.Format("+{0}/分", sect_exp);
    }
    void RefreshProduct()
    {
        this.ShowProduct();
        PlayerData pd = PlayerMgr.Instance.Player;
        // Times are in milliseconds, so the deadline is one minute ahead. Each tick recomputes
        // elapsed seconds for the label. On expiry RefreshProduct rebuilds the list and arms a new
        // countdown, so the list changes once a minute.
        cdCtrl.SetData(Swift.TimeUtil.GetTime() + 1000 * 60, 
            (long time)=>
            {
                long pass_time = (Swift.TimeUtil.GetTime() - pd.Profile.AFKLastGetTime) / 1000;
                if (pass_time > GlobalConst.AfkMaxTime)
                    pass_time = GlobalConst.AfkMaxTime;
                // A last-claim time ahead of the local clock would give a negative span, which is
                // shown as zero.
                if (pass_time < 0)
                {
                    pass_time = 0;
                }
                timeTxt.text = DlgHelper.GetTimeDesc(pass_time); 
            },
            ()=>
            {
                RefreshProduct();
            });
    }
    void ShowProduct()
    {
        PlayerData pd = PlayerMgr.Instance.Player;

        long now = Swift.TimeUtil.GetTime();
        long last = pd.Profile.AFKLastGetTime;
        // Whole seconds since the last claim; the cap keeps rewards from growing past the maximum
        // idle time.
        long pass_time = (now - last) / 1000;
        if (pass_time > GlobalConst.AfkMaxTime)
            pass_time = GlobalConst.AfkMaxTime;

        GameObjectUtil.ClearChildren(this.bonusContent);
        
        // Only completed cycles count. For example, 3700 s with a 600 s cycle gives 6 cycles, and
        // a rate of 2.5 then yields 15 of that product type.
        int count = (int)(pass_time * 1.0 / GlobalConst.AfkCycleTime);

        foreach(KeyValuePair<int, float> pair in stageInfo.ProductDic)
        {
            int tp = pair.Key;
            int val = (int)(pair.Value * count);
            // Types whose total truncates to 0 get no list item.
            if (val > 0)
            {
                GameObject obj = GameObjectUtil.CreateItem(this.bonusPrefab, this.bonusContent);
                var ctrl = obj.GetComponent<BonusCtrl>();
                ctrl.SetData(tp, val, 0, string.Empty, HeroItemState.Normal);
            }
        }

        {//装备
            GameObject obj = GameObjectUtil.CreateItem(this.bonusPrefab, this.bonusContent);
            var ctrl = obj.GetComponent<BonusCtrl>();
            ctrl.SetData(22, 0 , 0, string.Empty, HeroItemState.Normal);
        }
    }

    /// <summary>
    /// Request 3500 carries no arguments. The dialog closes only when the reply succeeds with a
    /// non-empty bonus list; otherwise it stays open, and a failed reply shows a tip.
    /// </summary>
    void OnGetBtn()
    {
        Swift.Lib.Dbase data = new Swift.Lib.Dbase();
        GameSession.Instance.SendAsyn (3500, data, (Swift.Lib.Dbase res) =>
            {
                if (!RpcResponseUtil.IsSuccessAll (res))
                {
                    MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                List<Swift.Lib.Dbase> dbase_list = res.QueryList<Swift.Lib.Dbase> ("bonusLst");
                if (dbase_list != null && dbase_list.Count > 0)
                {
                    GameObject dlg_obj = DlgMgr.Instance.ShowDlg ("BonusDlg", DlgGroup.Middle);
                    BonusDlg dlg = dlg_obj.GetComponent<BonusDlg> ();
                    dlg.SetData(dbase_list, String.Empty);

                    gameObject.SetActive (false);
                }
            });
    }
    void OnBackBtn()
    {
        gameObject.SetActive(false);
    }
}
