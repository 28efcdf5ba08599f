/*
 * Displays one reward entry by switching between child views, and opens a matching detail dialog
 * when the entry is clicked. Awake looks up the coin, hero, item and equipment child controls
 * through UICtrlPair and hooks a pointer click on this object. SetData takes its values either
 * from a Dbase record or from explicit arguments. It stores type, num, para and token, hides every
 * child, then activates and fills the one view that matches the type. OnClick reads the same
 * stored fields, so SetData has to run before a click can show the right dialog.
 */
using Game.Config;
using DraroTia;
using Swift.Lib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BonusCtrl : MonoBehaviour
{
    private BonusCoinCtrl coin;
    private BonusHeroCtrl hero;
    private BonusItemCtrl item;
    private BonusEquipCtrl equip;

    /// <summary>
    /// Last values given to SetData and read again by OnClick; before any SetData they are zero and
    /// a null token, so a click takes the default branch with type 0.
    /// </summary>
    private int btype;
    private int bnum;
    private int bpara;
    private string btoken;

    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.coin = pair.GetCtrlComponent<BonusCoinCtrl>("Coin");
        this.hero = pair.GetCtrlComponent<BonusHeroCtrl>("Hero");
        this.item = pair.GetCtrlComponent<BonusItemCtrl>("Item");
        this.equip = pair.GetCtrlComponent<BonusEquipCtrl>("Equip");

        EventTriggerListener.Get(this.gameObject).onPointerClick.AddListener( OnClick );
    }

    /// <summary>
    /// Reads the type, num, para and token keys of the record and forwards them to the explicit
    /// overload, so the hero state stays Normal.
    /// </summary>
    public void SetData(Dbase db)
    {
        btype = db.QueryInt("type");
        bnum = db.QueryInt("num");
        bpara = db.QueryInt("para");
        btoken = db.QueryString("token");

        SetData(btype, bnum, bpara, btoken);
    }
    /// <summary>
    /// Hiding all four child views first leaves exactly one visible after the switch. Type 21
    /// passes para as the hero id and 22 passes para as the item id. Any other type shows the coin
    /// view with the type itself as its key, e.g. type 3 with num 500 calls coin.SetData(3, 500).
    /// </summary>
    public void SetData(int type, int num, int para, string token = "", HeroItemState state = HeroItemState.Normal)
    {
        this.btype = type;
        this.bnum = num;
        this.bpara = para;
        this.btoken = token;

        this.HideAll();

        switch (type)
        {
            case 21://hero
                this.hero.gameObject.SetActive(true);
                this.hero.SetData(para, num, token, state);
                break;
            case 22:
                this.item.gameObject.SetActive(true);
                this.item.SetData(para, num);
                break;
            default:
                this.coin.gameObject.SetActive(true);
                this.coin.SetData(type, num);
                break;
        }
    }

    /// <summary>
    /// Dispatches on the type stored by SetData, not on which child view is active.
    /// </summary>
    private void OnClick(PointerEventData data)
    {
        switch (this.btype)
        {
            case 22: //物品
                // For items, para holds the item id; if the config has no entry for it, the click
                // does nothing.
                int itemId = this.bpara;
                ItemInfo info = ConfigMgr.Instance.GetItemInfo(itemId);
                if (info != null)
                {
                    // Equipment opens the equipment dialog instead of the generic item tips.
                    if (info.type == ItemTypeDefine.Equip)//装备
                    {
                        GameObject obj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle);
                        DlgEquipInfo dlg = obj.GetComponent<DlgEquipInfo>();
                        if (dlg != null)
                        {
                            dlg.SetData_Tmp(itemId, string.Empty, false);
                        }
                    }
                    else
                    {
                        //物品Tips
                        GameObject obj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
                        DlgItemInfo dlg = obj.GetComponent<DlgItemInfo>();
                        if (dlg != null)
                        {
                            dlg.SetData_Info(itemId, string.Empty);
                        }
                    }
                }
                break;
            case 21: //英雄
                // A hero reward whose token is null or empty opens no dialog.
                string token = this.btoken;
                if (!string.IsNullOrEmpty(token))
                {
                    GameObject obj = DlgMgr.Instance.ShowDlg("Hero/DlgHeroInfo", DlgGroup.Middle);
                    DlgHeroInfo dlg = obj.GetComponent<DlgHeroInfo>();
                    if (dlg != null)
                    {
                        dlg.SetData(token, true, false);
                    }
                }
                break;
            default: //root奖励Tips
                // Any other type is looked up as a loot type keyed by btype; with no config the
                // click does nothing, otherwise the tip is anchored to this reward's transform.
                LootTypeInfo linfo = ConfigMgr.Instance.GetLootTypeInfo(btype);
                if (linfo == null) return;
                GameObject tipObj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
                TipDlg tip = tipObj.GetComponent<TipDlg>();
                tip.SetData(linfo.name, "描述：" + linfo.desc, transform);
                break;
        }

    }

    /// <summary>
    /// SetData relies on this reset before it activates one view.
    /// </summary>
    private void HideAll()
    {
        this.coin.gameObject.SetActive(false);
        this.item.gameObject.SetActive(false);
        this.hero.gameObject.SetActive(false);
        this.equip.gameObject.SetActive(false);
    }
}
