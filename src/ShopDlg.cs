/*
 * Market dialog that shows the player's currencies, the goods of the selected shop tab and the
 * time until that shop restocks. Awake wires the currency tips, the three tab toggles, the paid
 * refresh button and the back button, and adds a CountDownCtrl for the timer. These events end in
 * Refresh: enabling, a tab switch, a successful refresh RPC, a profile sync and the daily refresh
 * event. Refresh rebuilds the whole view from PlayerMgr data and the type field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift;
using Swift.Lib;
using Swift.Server;
using DraroTia;
using Game.Config;
using ProjectS.Game;

/// <summary>
/// 集市界面
/// </summary>
public class ShopDlg : MonoBehaviour
{
    private Text gemTxt; //元宝
    private Text moneyTxt; //银两
    private Text disbandTxt; //遣散令
    private Text tipTxt; //刷新文本
    private Text refreshTxt; //刷新时间
    private Button refreshBtn; //刷新按钮

    private GameObject itemPrefab;
    private Transform itemContent;

    CountDownCtrl cdCtrl; //倒计时
    /// <summary>
    /// Starts at 0, so the view shows the basic shop until a toggle changes it; Refresh reads it
    /// for the goods list, the next-stage hint and the restock timer.
    /// </summary>
    int type; //0==基础部分，1==通用部分  2==遣散部分
    /// <summary>
    /// 初始化
    /// </summary>
    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        gemTxt = cp.GetCtrlComponent<Text>("Gem"); //元宝
        moneyTxt = cp.GetCtrlComponent<Text>("Money"); //银两
        disbandTxt = cp.GetCtrlComponent<Text>("Disband");
        tipTxt = cp.GetCtrlComponent<Text>("TipTxt");
        refreshTxt = cp.GetCtrlComponent<Text>("RefreshTime");
        itemPrefab = cp.GetCtrl("Item");
        itemContent = cp.GetCtrlComponent<Transform>("Content");

        // Clicking a currency's parent panel opens TipDlg anchored at that currency text; nothing
        // opens if the loot config has no entry for the type.
        EventTriggerListener.Get(gemTxt.transform.parent.gameObject).onPointerClick.AddListener(delegate (PointerEventData d)
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo((int)AwardType.Gem);
            if(info == null)
            {
                return;
            }
            GameObject go = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = go.GetComponent<TipDlg>();
            tip.SetData(info.name, "描述："+ info.desc, gemTxt.transform);
        });
        EventTriggerListener.Get(moneyTxt.transform.parent.gameObject).onPointerClick.AddListener(delegate (PointerEventData d)
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo((int)AwardType.Money);
            if(info == null)
            {
                return;
            }
            GameObject go = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = go.GetComponent<TipDlg>();
            tip.SetData(info.name, "描述：" + info.desc, moneyTxt.transform);
        });
        EventTriggerListener.Get(disbandTxt.transform.parent.gameObject).onPointerClick.AddListener(delegate (PointerEventData d)
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo((int)AwardType.DisbandCoin);
            if(info == null)
            {
                return;
            }
            GameObject go = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = go.GetComponent<TipDlg>();
            tip.SetData(info.name, "描述：" + info.desc, disbandTxt.transform);
        });

        cp.GetCtrlComponent<Toggle>("Tg0").onValueChanged.AddListener(delegate (bool isOn)
        {
            // Only the toggle being turned on acts, and the off event of the previous tab is
            // ignored, so Refresh runs once per switch.
            if(isOn)
            {
                type = (int)ShopType.Basic;
                Refresh();
            }
        });

        cp.GetCtrlComponent<Toggle>("Tg1").onValueChanged.AddListener(delegate (bool isOn)
        {
            if(isOn)
            {
                type = (int)ShopType.Normal;
                Refresh();
            }
        });

        cp.GetCtrlComponent<Toggle>("Tg2").onValueChanged.AddListener(delegate (bool isOn)
        {
            if(isOn)
            {
                type = (int)ShopType.Disband;
                Refresh();
            }
        });

        refreshBtn = cp.GetCtrlComponent<Button>("RefreshBtn");
        refreshBtn.onClick.AddListener(delegate ()
        {
            // Any type other than Normal is charged the disband price; Refresh hides this button
            // on the basic tab.
            int gem = type == (int)ShopType.Normal ? GlobalConst.NormalShopRefresh : GlobalConst.DisbandShopRefresh;
            MsgBoxMgr.Instance.ShowOKCancelMessage("提示", string.Format("是否花费{0}元宝刷新集市", gem), delegate()
            {
                Dbase data = new Dbase();
                data.Add("type", type);
                GameSession.Instance.SendAsyn((int)RpcCmd.RefreshShop, data, delegate (Dbase res)
                {
                    // On failure the server's description is shown and the list is left as it was;
                    // on success Refresh redraws from the updated player data.
                    if(!RpcResponseUtil.IsSuccessAll(res))
                    {
                        MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                        return;
                    }

                    Refresh();
                });
            });
        });
        cp.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(delegate ()
        {
            gameObject.SetActive(false);
        });

        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
    }

    private void OnEnable()
    {
        Refresh();
        // The sync routine is keyed by this instance's ID, and OnDisable removes it with the same
        // key so a hidden dialog stops reacting.
        IDirtyObject.RegisterSyncRoutine((int)DirtyType.PlayerData, GetInstanceID().ToString(), OnSyncPlayerData);
        DailyRefreshMgr.Instance.onDailyRefresh += Refresh;
    }
    private void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine((int)DirtyType.PlayerData, GetInstanceID().ToString());
        DailyRefreshMgr.Instance.onDailyRefresh -= Refresh;
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyField)
    {
        if(d is PlayerProfile)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        //刷新资源数量
        PlayerData pData = PlayerMgr.Instance.Player;
        gemTxt.text = pData.Profile.Gem.ToString();
        moneyTxt.text = pData.Profile.Money.ToString();
        disbandTxt.text = pData.Profile.DisbandCoin.ToString();
        refreshBtn.gameObject.SetActive(type > (int)ShopType.Basic);

        //刷新刷新文本
        string desc = string.Empty;
        int stage = pData.Profile.MainStage;
        StageInfo next = ConfigMgr.Instance.GetShopNextStage(stage, type);
        if(next != null)
        {
            desc = string.Format("通过{0}后，刷新集市将有机会出现更高级的货物", next.process_desc);
        }
        tipTxt.text = desc;

        cdCtrl.Stop();
        // Basic and Normal share the morning restock time and NormalShopTime, while the disband
        // shop uses the monthly time and DisbandShopTime.
        int refreshDays = type <= (int)ShopType.Normal ? GlobalConst.NormalShopTime : GlobalConst.DisbandShopTime;
        long refreshTime = type <= (int)ShopType.Normal ? pData.Profile.LastMorningRefreshTime : pData.Profile.LastMonthRefreshTime;
        DateTime lastRefresh = TimeUtil.GetDateTime(refreshTime);
        // Restocks happen at 08:00. A refresh recorded before 8 o'clock restocks at 08:00 the same
        // day, and any later one restocks refreshDays later at 08:00. With refreshDays 1, a
        // refresh at 09:30 gives 08:00 the next day, and one at 06:00 gives 08:00 the same day.
        DateTime nextRefresh = lastRefresh.Hour < 8 ? lastRefresh.Date.AddHours(8) : lastRefresh.Date.AddDays(refreshDays).AddHours(8);
        long nextRefreshTime = TimeUtil.GetTime(nextRefresh);
        long timeLeft = nextRefreshTime - TimeUtil.GetTime(DateTime.Now);
        // timeLeft is in milliseconds and day is whole days remaining, so 36 hours gives 1 and 20
        // hours gives 0; a negative timeLeft also gives 0.
        int day = (int)(timeLeft / 1000 / 60 / 60 / 24);
        if(day < 1)
        {
            // Under a day the CountDownCtrl updates the text through its callback; the Stop above
            // ends any timer from the previous tab first.
            cdCtrl.SetData(nextRefreshTime, delegate (long left)
            {
                //刷新文本
                refreshTxt.text = string.Format("刷新时间：{0}", DlgHelper.GetTimeDesc(left));
            }, delegate ()
            {
                cdCtrl.Stop(); //倒计时完成
            });
        }
        else
        {
            refreshTxt.text = string.Format("刷新时间：{0}天", day);
        }

        //刷新列表
        Container shop = PlayerMgr.Instance.Player.GetShop(type);
        // Old rows are removed first so repeated Refresh calls do not pile up items.
        GameObjectUtil.ClearChildren(itemContent);

        List<ShopData> lst = new List<ShopData>();
        foreach(Entity en in shop.Values)
        {
            lst.Add((ShopData)en);
        }
        // Items are sorted in ascending order of each item's config goods value.
        lst.Sort(delegate (ShopData a, ShopData b)
        {
            return a.Info.goods - b.Info.goods;
        });
        for(int i = 0; i < lst.Count; ++i)
        {
            GameObject go = GameObjectUtil.CreateItem(itemPrefab, itemContent);
            ShopItemCtrl ctrl = go.GetComponent<ShopItemCtrl>();
            ctrl.SetData(lst[i]);
        }
    }
}
