/*
 * One row of a quick rank-up list. The first hero in the list fills the main slot, the rest fill
 * slots under SubLst, and a result slot previews the hero config of the next rank. SetData fills
 * the slots and ticks the row's checkbox when the list has any hero; CheckBtn toggles that tick.
 * GetDB turns a ticked row into a Dbase holding the first hero's token and the other tokens joined
 * by '&'. It returns null for an unticked row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Config;
using DraroTia;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class RankUpFastItem : MonoBehaviour
{
    private Transform mainPt;
    private Transform subLst;
    private Transform rstPt;
    private GameObject checkOb;

    private GameObject heroPrefab;

    private HeroItemCtrl mainCtrl;
    private HeroItemCtrl rstCtrl;

    private List<Hero> heroLst;

    private bool state;
    /// <summary>
    /// Setting State also shows or hides the check image, so the field and the visible tick always
    /// match.
    /// </summary>
    private bool State
    {
        get { return state; }
        set {
            state = value;
            checkOb.SetActive(state);
        }
    }

    private void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        mainPt = pair.GetCtrlComponent<Transform>("MainPt");
        subLst = pair.GetCtrlComponent<Transform>("SubLst");
        rstPt = pair.GetCtrlComponent<Transform>("RstPt");

        heroPrefab = ABResMgr.LoadMainAsset<GameObject>("HeroItem");
        // The main and result slots are created once here; the other slots are created on each
        // SetData under SubLst.
        mainCtrl = GameObjectUtil.CreateItem(heroPrefab, mainPt).GetComponent<HeroItemCtrl>();
        rstCtrl = GameObjectUtil.CreateItem(heroPrefab, rstPt).GetComponent<HeroItemCtrl>();
        checkOb = pair.GetCtrl("CheckImg");
        pair.GetCtrlComponent<Button>("CheckBtn").onClick.AddListener(()=> { State = !State; });
    }

    public void SetData(List<Hero> heroLst)
    {
        this.heroLst = heroLst;
        if(heroLst == null || heroLst.Count == 0)
        {
            State = false;
            return;
        }

        State = true;

        mainCtrl.SetData(heroLst[0]);

        //是否有满星
        int nextRank = ConfigHelper.GetNextHeroRank(heroLst[0].hInfo.group, heroLst[0].Quality);
        HeroInfo hinfo = ConfigMgr.Instance.GetHeroInfo(nextRank);
        if (hinfo != null)
        {
            rstCtrl.SetHero_Tmp(nextRank, heroLst[0].Level);
        }
        
        // Starts at 1 because index 0 is the main hero.
        for (int i = 1; i < heroLst.Count; i++)
        {
            GameObject obj = GameObjectUtil.CreateItem(heroPrefab, subLst);
            HeroItemCtrl ctrl = obj.GetComponent<HeroItemCtrl>();
            ctrl.SetData(heroLst[i]);
        }
    }

    public Dbase GetDB()
    {
        // An unticked row gives null, including one set with a null or empty list.
        if (!State) return null;

        StringBuilder mats = new StringBuilder();
        for (int i = 1; i < heroLst.Count; i++)
        {
            mats.Append(heroLst[i].Token);
            // '&' goes only between tokens, e.g. heroes A, B, C give "B&C"; a list of one hero
            // gives an empty string.
            if(i!= heroLst.Count - 1)
            {
                mats.Append("&");
            }
        }
        Hero hero = heroLst[0];
        return new Dbase
        {
            {"token", hero.Token },
            {"mats", mats.ToString() }
        };
    }
}
