using System;
using Game.Config;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 物品栏位: icon, rank frame, count and level of an owned stuff (by token) or of a config item
/// (by id).
/// </summary>
public class StuffItemCtrl : MonoBehaviour
{
    public int stuffID;
    public string stuffToken;

    private Button btnFrame;
    private Image imgIcon;
    private Text txtCount;
    private Text txtLevel;
    private GameObject redpointOb;

    private bool showCount;
    private bool showLevel;
    private Action<StuffItemCtrl> onClick;

    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.btnFrame = pair.GetCtrlComponent<Button>("Frame");
        this.imgIcon = pair.GetCtrlComponent<Image>("Icon");
        this.txtCount = pair.GetCtrlComponent<Text>("CntTxt");
        this.txtLevel = pair.GetCtrlComponent<Text>("LvTxt");
        this.redpointOb = pair.GetCtrl("redpoint");

        this.btnFrame.onClick.AddListener(() =>
        {
            if (this.onClick != null) this.onClick(this);
        });
    }

    /// <summary>
    /// Binds the cell to an owned stuff; the count and level are shown only when asked for.
    /// </summary>
    public void SetData_Ins(string token, Action<StuffItemCtrl> onClick = null, bool showCount = false, bool showLevel = false)
    {
        this.stuffToken = token;
        this.onClick = onClick;
        this.showCount = showCount;
        this.showLevel = showLevel;
        RefreshData();
    }

    /// <summary>
    /// A config item with no owner: the count shows when num is positive, the level never.
    /// </summary>
    public void SetData_Tmp(int id, int num, Action<StuffItemCtrl> onClick = null)
    {
        this.stuffToken = string.Empty;
        this.stuffID = id;
        this.onClick = onClick;
        ShowInfo(num > 0 ? num.ToString() : string.Empty, string.Empty);
    }

    /// <summary>
    /// Rereads the owned stuff; a token no longer in the bag leaves the cell as it was.
    /// </summary>
    public void RefreshData()
    {
        Stuff st = PlayerMgr.Instance.Player.StuffMgr.Query(this.stuffToken) as Stuff;
        if (st == null) return;
        this.stuffID = st.id;
        ShowInfo(this.showCount ? st.Count.ToString() : string.Empty,
            this.showLevel && st.Level > 0 ? string.Format("+{0}", st.Level) : string.Empty);
    }

    public void SetRaycastTarget(bool enable)
    {
        this.btnFrame.image.raycastTarget = enable;
    }

    public void SetRedPoint(bool show)
    {
        this.redpointOb.SetActive(show);
    }

    private void ShowInfo(string count, string level)
    {
        this.txtCount.text = count;
        this.txtLevel.text = level;
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(this.stuffID);
        // An unknown item keeps the generic bonus icon, as BonusItemCtrl does.
        if (info == null)
        {
            this.imgIcon.sprite = IconMgr.GetBonus("0");
            return;
        }
        this.imgIcon.sprite = info.type == ItemTypeDefine.Equip ? IconMgr.GetEquip(info.icon.ToString()) : IconMgr.GetItem(info.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetComFrame(info.rank.ToString());
    }
}
