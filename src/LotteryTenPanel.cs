/*
 * Shows ten lottery results and lets the player draw ten again from the same pool. Awake creates a
 * BonusItem under each of ten containers named "1" to "10". SetData stores the pool type and fills
 * the slots. OnTenBtn sends request 3001 with that type and, on success, feeds the returned list
 * back into SetData so the panel redraws in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;
using Game;
using DraroTia;
using Game.Config;
using Cfg = Game.Config;

public class LotteryTenPanel : MonoBehaviour
{
    BonusCtrl[] bonusCtrls;
    Text costTxt;
    int type;

    void Awake()
    {
        UICtrlPair uiKV = GetComponent<UICtrlPair>();

        costTxt = uiKV.GetCtrlComponent<Text>("CostTxt");

        // Slot i-1 holds the item created under the container named i, so list index 0 lands under
        // "1".
        bonusCtrls = new BonusCtrl[10];
        GameObject bonusGo = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
        for (int i = 1; i <= 10; i++)
        {
            Transform ctn = uiKV.GetCtrlComponent<Transform>(i.ToString());
            GameObject item = GameObjectUtil.CreateItem(bonusGo, ctn);
            bonusCtrls[i - 1] = item.GetComponent<BonusCtrl>();
        }

        //10连抽
        Button btn = uiKV.GetCtrlComponent<Button>("TenBtn");
        btn.onClick.AddListener(OnTenBtn);
        //返回
        btn = uiKV.GetCtrlComponent<Button>("BackBtn");
        btn.onClick.AddListener(OnBackBtn);
    }

    public void SetData(int type, List<Dbase> bonusLst)
    {
        // Stored before the count check, so a later ten-draw still uses this pool even when the
        // list is rejected.
        this.type = type;
        if (bonusLst == null || bonusLst.Count != 10) return;

        // Pool type 0 shows LotteryTenCost; any other type shows LotteryCampTenCost.
        costTxt.text = type != 0 ? GlobalConst.LotteryCampTenCost.ToString() : GlobalConst.LotteryTenCost.ToString();

        for (int i = 0; i < 10; i++)
        {
            Dbase dbase = bonusLst[i];

            int itemType = dbase.QueryInt("type");
            int num = dbase.QueryInt("num");
            int para = dbase.QueryInt("para");

            bool isHighlight = false;
            if (itemType == 21)
            {
                HeroInfo hInfo = ConfigMgr.Instance.GetHeroInfo(para);
                if (hInfo != null)
                {
                    isHighlight = (hInfo.rank == 5);
                }
            }

            if (isHighlight)
            {
                bonusCtrls[i].SetData(itemType, num, para
                    , dbase.QueryString("token")
                    , HeroItemState.Highlight);
            }
            else
            {
                bonusCtrls[i].SetData(itemType, num, para
                    , dbase.QueryString("token")
                    , HeroItemState.Normal);
            }
        }
    }

    void OnTenBtn()
    {
        Dbase args = new Dbase();
        args.Add("type", type);
        args.Add("times", 10);
        // The cost type is gems whatever the pool type.
        args.Add("costType", (int)Pb.ELootDef.ELTD_GEM);

        GameSession.Instance.SendAsyn(3001
            , args
            , delegate (Dbase res)
            {
                // On failure the tip shows the response description and the current results stay
                // on screen.
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }

                List<Dbase> bonusLst = res.QueryDbaseList("bonusLst");

                // Passes the stored type, which the request does not change, so the cost label
                // stays the same.
                this.SetData(type, bonusLst);
            }
            , true);
    }

    void OnBackBtn()
    {
        this.gameObject.SetActive(false);
    }
}
