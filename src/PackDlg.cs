/*
 * Lists the player's unused stuff with a nonzero count as item rows, filters them by tab and lets
 * the player use items through server requests. SetData builds the rows and turns on the All tab.
 * Each tab rebuilds the list, hides rows outside its types and saves its filter in CurFilter. A
 * row click opens an info dialog whose use callbacks send request 3350 or 3351. OnUse_Callback
 * then shows the rewards and either rebuilds the list with CurFilter, removes the row, or
 * refreshes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;
using Cfg = Game.Config;
using Game.Config;
using DraroTia;

public class PackDlg : MonoBehaviour
{
    Transform tfContainer;
    Toggle tgItems;
    Toggle tgEquip;
    Toggle tgAll;
    Button btnBack;

    /// <summary>
    /// StuffItemCtrl of each tracked row, in sorted order; RefreshCtrl and RemoveCtrl find rows
    /// here by token.
    /// </summary>
    List<StuffItemCtrl> lstItems;

    /// <summary>
    /// Type filter last applied by a tab; a list holding 0 shows every type. Reused to rebuild the
    /// list after a use that needs a reload. Starts as All, the tab that may already be on.
    /// </summary>
    List<int> CurFilter = new List<int>(new int[] { 0 });

    // Use this for initialization
    void Awake()
    {
        UICtrlPair uiKV = GetComponent<UICtrlPair>();

        tfContainer = uiKV.GetCtrlComponent<Transform>("tfContainer");
        tgItems = uiKV.GetCtrlComponent<Toggle>("tgItems");
        tgEquip = uiKV.GetCtrlComponent<Toggle>("tgEquip");
        tgAll = uiKV.GetCtrlComponent<Toggle>("tgAll");

        btnBack = uiKV.GetCtrlComponent<Button>("btnBack");

        btnBack.onClick.AddListener(this.OnBtnBack);

        lstItems = new List<StuffItemCtrl>();

        tgAll.onValueChanged.AddListener(this.OnTgAllClick);

        tgItems.onValueChanged.AddListener(this.OnTgItemsClick);
        tgEquip.onValueChanged.AddListener(this.OnTgEquipClick);

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData()
    {
        // Building first matters. If the All tab is already on, setting isOn to true does not fire
        // onValueChanged, so this call is what fills the list; otherwise OnTgAllClick rebuilds it
        // again.
        LoadStuffList();
        tgAll.isOn = true;
    }

    private void LoadStuffList()
    {
        lstItems.Clear();

        GameObjectUtil.ClearChildren(tfContainer);

        //遍历整理数据
        List<Stuff> stuffList = new List<Stuff>();
        foreach (DraroTia.Stuff st in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            if (st.Used) continue;
            if (st.Count == 0) continue;

            stuffList.Add(st);
        }

        //排序
        stuffList.Sort(this.Sort);

        for (int i = 0; i < stuffList.Count; i++)
        {
            AddItem(stuffList[i]);
        }
    }

    private int Sort(DraroTia.Stuff a, DraroTia.Stuff b)
    {
        // Orders by item type ascending. Within a type, equipment is ordered by rank and then
        // level, both descending, then by id ascending; other types are ordered by id alone. For
        // example, equipment of rank 5 comes before rank 3, and at equal rank level 12 comes
        // before level 10.
        int ret = a.stInfo.type.CompareTo(b.stInfo.type);
        if (ret == 0)
        {
            //装备,需要按阶级和等级进行排序
            if (a.stInfo.type == ItemTypeDefine.Equip)
            {
                ret = b.stInfo.rank.CompareTo(a.stInfo.rank);
                if (ret == 0)
                {
                    ret = b.Level.CompareTo(a.Level);
                    if (ret == 0)
                    {
                        ret = a.id.CompareTo(b.id);
                    }
                }
            }
            else
                ret = a.id.CompareTo(b.id);
        }

        return ret;
    }

    private void AddItem(DraroTia.Stuff st)
    {
        GameObject itemGo = DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tfContainer);
        StuffItemCtrl itemCtrl = itemGo.GetComponent<StuffItemCtrl>();
        // A loaded row without StuffItemCtrl stays under the container but is not tracked, so
        // filtering and refreshes skip it.
        if (itemCtrl != null)
        {
            itemCtrl.SetData_Ins(st.Token, this.OnItemClick, true, true);

            itemCtrl.SetRedPoint(st.CanUse());

            lstItems.Add(itemCtrl);
        }
    }

    void OnItemClick(StuffItemCtrl ctrl)
    {
        ItemInfo itInfo = ConfigMgr.Instance.GetItemInfo(ctrl.stuffID);
        // Equipment opens the equipment dialog with no use buttons; every other type gets the use
        // and batch-use callbacks.
        if (itInfo.type == ItemTypeDefine.Equip)
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle);
            DlgEquipInfo dlgInfo = dlg.GetComponent<DlgEquipInfo>();
            if (dlgInfo != null)
            {
                dlgInfo.SetData(ctrl.stuffToken);
            }
        }
        else
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
            DlgItemInfo dlgInfo = dlg.GetComponent<DlgItemInfo>();
            if (dlgInfo != null)
            {
                dlgInfo.SetData_Use(ctrl.stuffID, ctrl.stuffToken, OnUseItem, OnBatchUseItem);
            }
        }
    }
    /// <summary>
    /// Both use paths check that the stuff still exists and can be used before sending. A missing
    /// token returns silently, and an unusable one shows a not-enough tip.
    /// </summary>
    void OnUseItem(int id, string itemtag)
    {
        Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itemtag);
        if (st == null) return;
        if (!st.CanUse())
        {
            MsgBoxMgr.Instance.ShowTipMessage("数量不足");
            return;
        }

        Dbase dbase = new Dbase();
        dbase.Add("token", itemtag);

        // Request 3350 uses one; OnBatchUseItem sends the same token with 3351, and both replies
        // go to OnUse_Callback.
        GameSession.Instance.SendAsyn(3350,
            dbase,
            OnUse_Callback, true);
    }

    void OnBatchUseItem(int id, string itemtag)
    {
        Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itemtag);
        if (st == null) return;
        if (!st.CanUse())
        {
            MsgBoxMgr.Instance.ShowTipMessage("数量不足");
            return;
        }

        Dbase dbase = new Dbase();
        dbase.Add("token", itemtag);

        GameSession.Instance.SendAsyn(3351,
            dbase,
            OnUse_Callback, true);
    }

    private void OnUse_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            List<Dbase> bonusVal = args.QueryDbaseList("result");

            GameObject dlg = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
            BonusDlg dlgInfo = dlg.GetComponent<BonusDlg>();
            dlgInfo.SetData(bonusVal, string.Empty);
            //倍速卡特殊处理
            bool reload = false;
            // Any reward of type 22 makes the list rebuild in full instead of updating a single
            // row.
            for (int i = 0; i < bonusVal.Count; i++)
            {
                if (bonusVal[i].QueryInt("type") == 22)
                {
                    reload = true;
                    break;
                }
            }

            string stuffToken = args.QueryString("token");
            GameObject dlgInfoGo = DlgMgr.Instance.FindDlg("CommonInfo/DlgItemInfo");
            // Rows are only updated while the item info dialog is found and active; otherwise the
            // rewards are shown and the list stays as it was.
            if (dlgInfoGo == null || !dlgInfoGo.activeSelf) return;

            Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(stuffToken);
            // The token comes from the response. If its stuff is gone, the info dialog is hidden
            // and the row is removed, or the whole list is rebuilt with CurFilter when reload is
            // set.
            if (st == null)
            {  //消失了
                dlgInfoGo.SetActive(false);

                if (reload)
                {
                    this.ShowItemList(CurFilter, true);
                }
                else
                {
                    this.RemoveCtrl(stuffToken);
                }
            }
            else
            {  //刷新一下窗口, 还存在
                // The stuff is still present, so the dialog reloads it and the row is refreshed,
                // or the list is rebuilt when reload is set.
                dlgInfoGo.GetComponent<DlgItemInfo>().RefreshData_Ins(stuffToken);

                if (reload)
                {
                    this.ShowItemList(CurFilter, true);
                }
                else
                {
                    this.RefreshCtrl(stuffToken);
                }
            }
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage("", RpcResponseUtil.Desc(args));
        }
    }

    private void RefreshCtrl(string sttoken)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            if (lstItems[i].stuffToken == sttoken)
            {
                lstItems[i].RefreshData();

                Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(sttoken);
                lstItems[i].SetRedPoint(st.CanUse());
                return;
            }
        }
    }

    private void RemoveCtrl(string sttoken)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            if (lstItems[i].stuffToken == sttoken)
            {
                GameObject go = lstItems[i].gameObject;
                // Taken out of the list before Destroy, which Unity carries out at the end of the
                // frame, so later lookups in this frame no longer find the row.
                lstItems.RemoveAt(i);

                GameObject.Destroy(go);
                return;
            }
        }
    }

    private void ShowItemList(List<int> typefilters, bool reload = false)
    {
        // Each call rebuilds all rows from the player's stuff before filtering, so counts and
        // order are current. The filter is then saved for later rebuilds.
        LoadStuffList();

        CurFilter = typefilters;

        bool show = true;
        for (int i = 0; i < lstItems.Count; i++)
        {
            ItemInfo info = ConfigMgr.Instance.GetItemInfo(lstItems[i].stuffID);
            if (info == null) continue;

            // A filter holding 0 shows every row; otherwise a row shows only if its item type is
            // in the list. Rows whose ItemInfo is missing are left as created.
            if (typefilters.Contains(0))
            {
                show = true;
            }
            else
            {
                show = typefilters.Contains(info.type);
            }

            lstItems[i].gameObject.SetActive(show);
        }
    }
    void OnTgItemsClick(bool isOn)
    {
        // Unity also calls this with false when the tab turns off; only a tab turning on rebuilds.
        if (isOn)
        {
            // Tab filters are item types, and 0 means all.
            this.ShowItemList(new List<int>(new int[] { ItemTypeDefine.EXP, ItemTypeDefine.Consume, ItemTypeDefine.Spirit }));
        }
    }
    void OnTgEquipClick(bool isOn)
    {
        if (isOn)
        {
            this.ShowItemList(new List<int>(new int[] { ItemTypeDefine.Equip }));
        }
    }

    void OnTgAllClick(bool isOn)
    {
        if (isOn)
        {
            this.ShowItemList(new List<int>(new int[] { 0 }));
        }
    }
    void OnBtnBack()
    {
        this.gameObject.SetActive(false);
    }
}
