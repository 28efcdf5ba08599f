/*
 * Shows a single lottery result in one BonusItem instance created in Awake. SetData fills it, and
 * the back button or a background click hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift;
using Swift.Lib;
using Game;
using DraroTia;
using Game.Config;
using Cfg = Game.Config;

public class LotteryOnePanel : MonoBehaviour
{
    BonusCtrl bonusCtrl;

    void Awake()
    {
        UICtrlPair uiKV = GetComponent<UICtrlPair>();

        GameObject bonusGo = ABResMgr.LoadMainAsset<GameObject>("BonusItem");

        Transform ctn = uiKV.GetCtrlComponent<Transform>("Content");
        GameObject item = GameObjectUtil.CreateItem(bonusGo, ctn);
        bonusCtrl = item.GetComponent<BonusCtrl>();

        //返回
        Button backBtn = uiKV.GetCtrlComponent<Button>("BackBtn");
        backBtn.onClick.AddListener(()=> {
            this.gameObject.SetActive(false);
        });

        EventTriggerListener.Get(uiKV.GetCtrl("BG")).onPointerClick.AddListener((PointerEventData e) =>
        {
            this.gameObject.SetActive(false);
        });
    }

    public void SetData( List<Dbase> bonusLst)
    {
        // Anything but exactly one entry is ignored, which leaves the previous result on screen.
        if (bonusLst == null || bonusLst.Count != 1) return;

        Dbase dbase = bonusLst[0];
        int type = dbase.QueryInt("type");
        int num = dbase.QueryInt("num");
        int para = dbase.QueryInt("para");

        bool isHighlight = false;
        // Only type 21 entries are looked up as heroes, and a hero whose HeroInfo rank is 5 is
        // drawn highlighted. A missing HeroInfo falls back to Normal. For example, type 21 with a
        // rank-5 hero gives Highlight, while type 21 with rank 4 gives Normal.
        if (type == 21)
        {
            HeroInfo hInfo = ConfigMgr.Instance.GetHeroInfo(para);
            if (hInfo != null)
            {
                isHighlight = (hInfo.rank == 5);
            }
        }

        if (isHighlight)
        {
            bonusCtrl.SetData(type, num, para
                , dbase.QueryString("token")
                , HeroItemState.Highlight);
        }
        else
        {
            bonusCtrl.SetData(type, num, para
                , dbase.QueryString("token")
                , HeroItemState.Normal);
        }
    }
}
