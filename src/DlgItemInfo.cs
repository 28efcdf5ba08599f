/*
 * Shows an item detail panel in one of three modes: buy, use, or information only. Each SetData_
 * method stores the item id, tag and count, sets the callbacks for its own mode and clears the
 * others, then calls ShowInfo. ShowInfo fills the texts from item config and the player's owned
 * count, and shows each action button only when its callback is set. Use mode and RefreshData_Ins
 * also look up the player's stuff by tag, hiding the use buttons for items that aren't usable and
 * disabling them when CanUse is false. Clicks pass id and tag to the stored callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Game.Config;
using ProjectS;
using UnityEngine.EventSystems;

public class DlgItemInfo : MonoBehaviour
{
    /// <summary>
    /// These are resolved by name from UICtrlPair in Awake, so Awake has to run before any SetData_
    /// call or they are still null.
    /// </summary>
    private Button btnClose;
    private StuffItemCtrl itemCtrl;
    private Text txtNum;
    private Text txtName;
    private Text txtType;
    private Text txtGuide;
    private Button btnBuy;
    private Button btnUse;
    private Button btnBatchUse;

    /// <summary>
    /// id drives config lookups and counts; num only reaches the icon (zero outside buy mode); itag
    /// names the player's stuff entry and goes to every callback.
    /// </summary>
    private int id;
    private int num;
    private string itag;

    /// <summary>
    /// Every SetData_ method overwrites all three callbacks, so a callback from one mode never
    /// carries over into another.
    /// </summary>
    public Action<int, string> OnBuyEvent; 
    public Action<int, string> OnUseEvent;
    public Action<int, string> OnBatchUseEvent;

    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();

        btnClose = pair.GetCtrlComponent<Button>("btnclose");
        itemCtrl = pair.GetCtrlComponent<StuffItemCtrl>("icon");
        txtName = pair.GetCtrlComponent<Text>("txtname");
        txtNum = pair.GetCtrlComponent<Text>("txtnum");
        txtType = pair.GetCtrlComponent<Text>("txttype");
        txtGuide = pair.GetCtrlComponent<Text>("txtguide");
        btnBuy = pair.GetCtrlComponent<Button>("btnbuy");
        btnUse = pair.GetCtrlComponent<Button>("btnuse");
        btnBatchUse = pair.GetCtrlComponent<Button>("btnbatchuse");

        btnClose.onClick.AddListener(OnBtnClose);
        btnBuy.onClick.AddListener(OnBtnBuy);
        btnUse.onClick.AddListener(OnBtnUse);
        btnBatchUse.onClick.AddListener(OnBtnBatchUse);
        // A background click hides the panel just like the close button, and no callback is
        // raised.
        EventTriggerListener.Get(pair.GetCtrl("bg")).onPointerClick.AddListener(delegate (PointerEventData d) { this.gameObject.SetActive(false); });
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// count only reaches the icon; txtNum still shows the player's total owned count, which
    /// ShowInfo reads.
    /// </summary>
    public void SetData_Buy(int itemid, string itemtag, int count, Action<int, string> OnBuy_Callback)
    {
        this.id = itemid;
        this.num = count;
        this.itag = itemtag;
        this.OnBuyEvent = OnBuy_Callback;
        this.OnUseEvent = null;
        this.OnBatchUseEvent = null;
        ShowInfo();
    }

    public void SetData_Use(int itemid, string itemtag, Action<int,string> OnUse_Callback, Action<int, string> OnBatchUse_Callback)
    {
        this.id = itemid;
        this.num = 0;
        this.itag = itemtag;
        this.OnBuyEvent = null;
        this.OnUseEvent = OnUse_Callback;
        this.OnBatchUseEvent = OnBatchUse_Callback;
        ShowInfo();

        // The cast expects Query to return a DraroTia.Stuff for this tag.
        DraroTia.Stuff stuff = (DraroTia.Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itag);
        // Here visibility depends only on config usable == 1, so this replaces ShowInfo's
        // callback-based choice: both buttons appear for a usable item even when
        // OnBatchUse_Callback is null.
        bool canUse = stuff.stInfo.usable==1;
        this.btnUse.gameObject.SetActive(canUse);
        this.btnBatchUse.gameObject.SetActive(canUse);
        if (canUse)
        {
            // CanUse decides whether the buttons respond; batch use mirrors single use.
            btnUse.interactable = stuff.CanUse();
            btnBatchUse.interactable = btnUse.interactable;
        }
    }

    public void SetData_Info(int itemid, string itemtag)
    {
        this.id = itemid;
        this.num = 0;
        this.itag = itemtag;
        this.OnBuyEvent = null;
        this.OnUseEvent = null;
        this.OnBatchUseEvent = null;
        ShowInfo();
    }

    public void RefreshData_Ins(string token)
    {
        // Refresh notices for other tags are ignored, so only a token matching the shown item
        // redraws the panel.
        if (token != this.itag)
        {
            return;
        }
        // ShowInfo resets the use buttons from the callbacks, so the usability check below has to
        // be reapplied after it; without a use callback (buy or info mode) they stay hidden.
        ShowInfo();

        DraroTia.Stuff stuff = (DraroTia.Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(itag);
        // Unlike SetData_Use, this also needs a use callback, so a refresh in buy or info mode
        // keeps the use buttons hidden.
        bool canUse = OnUseEvent != null && stuff.stInfo.usable == 1;
        this.btnUse.gameObject.SetActive(canUse);
        this.btnBatchUse.gameObject.SetActive(canUse);
        if (canUse)
        {
            btnUse.interactable = stuff.CanUse();
            btnBatchUse.interactable = btnUse.interactable;
        }
    }

    private void ShowInfo()
    {
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(id);
        itemCtrl.SetData_Tmp(id, num, null);
        // Shows the total the player holds for this id, not the num field.
        txtNum.text = PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(id).ToString();

        txtType.text = ItemTypeDefine.GetName(info.type);
        txtName.text = info.name;
        // Config descriptions hold line breaks as a literal backslash followed by n, and this
        // turns them into real newlines.
        txtGuide.text = info.desc.Replace("\\n", "\n");

        this.btnBuy.gameObject.SetActive(OnBuyEvent != null);
        this.btnUse.gameObject.SetActive(OnUseEvent != null);
        this.btnBatchUse.gameObject.SetActive(OnBatchUseEvent != null);
    }


    private void OnBtnBuy()
    {
        // Each null guard turns a click into a no-op when its callback is absent; the panel stays
        // open after buy or use.
        if (null != OnBuyEvent)
        {
            OnBuyEvent(id, itag);
        }
    }

    private void OnBtnUse()
    {
        if (null != OnUseEvent)
        {
            OnUseEvent(id, itag);
        }
    }

    private void OnBtnBatchUse()
    {
        if (null != OnBatchUseEvent)
        {
            OnBatchUseEvent(id, itag);
        }
    }

    private void OnBtnClose()
    {
        this.gameObject.SetActive(false);
    }
}
