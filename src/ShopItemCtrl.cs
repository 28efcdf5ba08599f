/*
 * Draws one shop slot from its ShopData and keeps it current. While the slot is enabled it holds a
 * player sync routine under its instance id, and any pushed change to its own ShopData calls
 * SetData again. A click picks the equipment or item info dialog by item type and hands it OnBuy.
 * OnBuy sends the purchase with the slot's shop type and index.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;
using DraroTia;
using Game.Config;

/// <summary>
/// One shop slot: the goods (item and count), the price and the sold-out mark. A click opens the
/// item or equipment info with a buy button; buying sends BuyShop, and the slot redraws when the
/// pushed shop data changes it.
/// </summary>
public class ShopItemCtrl : MonoBehaviour
{
    private Image frameImg;
    private Image iconImg;
    private Text nameTxt;
    private Text numTxt;
    private Image costImg;
    private Text costTxt;
    private GameObject soldOutOb;

    /// <summary>
    /// Null until SetData is first called; the sync handler checks for that before use.
    /// </summary>
    private ShopData data;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        frameImg = cp.GetCtrlComponent<Image>("Frame");
        iconImg = cp.GetCtrlComponent<Image>("Icon");
        nameTxt = cp.GetCtrlComponent<Text>("NameTxt");
        numTxt = cp.GetCtrlComponent<Text>("NumTxt");
        costImg = cp.GetCtrlComponent<Image>("CostIcon");
        costTxt = cp.GetCtrlComponent<Text>("CostTxt");
        soldOutOb = cp.GetCtrl("SoldOut");
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnEnable()
    {
        // The instance id makes the key unique per slot, so many slots can listen at once.
        // OnDisable removes the same key, so hidden slots stop redrawing.
        IDirtyObject.RegisterSyncRoutine(IDirtyObject.DirtyType.Player, GetInstanceID().ToString(), OnSyncPlayerData);
    }

    private void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine(IDirtyObject.DirtyType.Player, GetInstanceID().ToString());
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        // Redraws only when the object that changed is this slot's own ShopData.
        if (data != null && d == data)
        {
            SetData(data);
        }
    }

    public void SetData(ShopData data)
    {
        this.data = data;
        ShopInfo info = data.Info;
        ItemInfo item = ConfigMgr.Instance.GetItemInfo(info.goods);
        // With no item row, the frame, icon and name keep whatever the previous data drew; the
        // count, price and sold-out mark are still updated.
        if (item != null)
        {
            frameImg.sprite = IconMgr.GetComFrame(item.rank.ToString());
            iconImg.sprite = item.type == ItemTypeDefine.Equip ? IconMgr.GetEquip(item.icon.ToString()) : IconMgr.GetItem(item.icon.ToString());
            nameTxt.text = item.name;
        }
        numTxt.text = info.num.ToString();
        // The price icon is the bonus icon of the cost currency code.
        costImg.sprite = IconMgr.GetBonus(info.cost_type.ToString());
        costTxt.text = info.cost.ToString();
        soldOutOb.SetActive(data.SellOut);
    }

    private void OnClick()
    {
        // A sold-out slot opens no dialog.
        if (data.SellOut)
        {
            MsgBoxMgr.Instance.ShowTipMessage("该商品已售罄");
            return;
        }
        ShopInfo info = data.Info;
        ItemInfo item = ConfigMgr.Instance.GetItemInfo(info.goods);
        if (item != null && item.type == ItemTypeDefine.Equip)
        {
            GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle);
            // data.Index goes to the dialog as the slot tag; the item dialog below also gets the
            // count to show.
            go.GetComponent<DlgEquipInfo>().SetData_Tmp(info.goods, data.Index, true, OnBuy);
        }
        else
        {
            GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
            go.GetComponent<DlgItemInfo>().SetData_Buy(info.goods, data.Index, info.num, OnBuy);
        }
    }

    /// <summary>
    /// itemtag is the shop slot's index; once the server took the order the info dialog closes
    /// and the goods show in the bonus dialog.
    /// </summary>
    private void OnBuy(int itemId, string itemtag)
    {
        Dbase args = new Dbase();
        args.Add("type", data.Info.type);
        args.Add("index", itemtag);
        GameSession.Instance.SendAsyn((int)RpcCmd.BuyShop, args, delegate (Dbase res)
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                // On failure the info dialog stays open and the server's description shows as a
                // tip.
                MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            DlgMgr.Instance.HideDlg("CommonInfo/DlgEquipInfo");
            DlgMgr.Instance.HideDlg("CommonInfo/DlgItemInfo");
            GameObject dlg = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
            dlg.GetComponent<BonusDlg>().SetData(res.QueryDbaseList("bonusLst"), string.Empty);
        });
    }
}
