/*
 * Lists every hero the player owns in a sorted grid, with camp filters, red-point hints and a way
 * into each hero's detail dialog. SetData rebuilds the list and turns on the first filter toggle,
 * and the toggles then show or hide the built items by camp without rebuilding. Player data
 * changes arrive through a sync routine registered in Awake and removed in OnDestroy, and each
 * change refreshes only the matching item. The detail dialog's previous and next hooks walk
 * ItemList, so navigation follows the sorted order.
 */
using System;
using System.Collections.Generic;
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class DlgHeroList : MonoBehaviour 
{
    private Button btnHero;
    private Button btnBook;
    private Text txtCount;
	private Button btnPlus;
    private GameObject goList;
    private GameObject goFilter;
    private Transform tsContent;
    /// <summary>
    /// Items in display order after sorting; red points, sync refresh and previous/next navigation
    /// all index into this list.
    /// </summary>
    private List<HeroItemCtrl> ItemList;

	void Awake () 
    {
        this.ItemList = new List<HeroItemCtrl>();

        #region UICtrlPair
        UICtrlPair pair = this.GetComponent<UICtrlPair>();
        this.btnHero = pair.GetCtrlComponent<Button>("btnHero");
        this.btnHero.onClick.AddListener(this.OnBtnHeroClick);
        this.btnBook = pair.GetCtrlComponent<Button>("btnBook");
        this.btnBook.onClick.AddListener(this.OnBtnBookClick);
        this.txtCount = pair.GetCtrlComponent<Text>("txtCount");
        this.btnPlus = pair.GetCtrlComponent<Button>("btnPlus");
        this.btnPlus.onClick.AddListener(this.OnBtnPlusClick);
        this.goList = pair.GetCtrl("goList");
        this.goFilter = pair.GetCtrl("goFilter");
        this.tsContent = pair.GetCtrlComponent<Transform>("tsContent");

        this.InitFilter();
        #endregion

        // The routine is keyed by this instance's id string, and OnDestroy unregisters with the
        // same key, so the two must stay in step.
        IDirtyObject.RegisterSyncRoutine(IDirtyObject.DirtyType.Player, this.GetInstanceID().ToString(), this.OnSyncPlayerData);
	}

    void OnDestroy()
    {
        IDirtyObject.UnregisterSyncRoutine(IDirtyObject.DirtyType.Player, this.GetInstanceID().ToString());
    }
	
	void Start () 
    {
        
	}

    void Update()
    {
        
    }

    public void SetData()
    {
        this.ShowInfo();
    }

    private void ShowInfo()
    {
        this.OnBtnHeroClick();
    }

    private void ShowHeroList()
    {
        this.txtCount.text = string.Format("容量：{0}/{1}", PlayerMgr.Instance.Player.HeroMgr.Count, 200);
        // Clearing both the list and the child objects first keeps ItemList matched to the visible
        // items after a rebuild.
        this.ItemList.Clear();
        GameObjectUtil.ClearChildren(this.tsContent);
        GameObject go;
        HeroItemCtrl sc;

        // Heroes are copied into a local list, so sorting leaves the manager's own collection
        // untouched.
        List<Hero> heros = new List<Hero>();
        foreach (Hero item in PlayerMgr.Instance.Player.HeroMgr.Values)
        {
            heros.Add(item);
        }

        heros.Sort(this.ListSort);

        // The prefab is loaded once and reused for every item. If CreateItem returns null, that
        // hero is skipped, so ItemList can be shorter than heroes.
        GameObject itemObj = ABResMgr.LoadMainAsset<GameObject>("HeroItem");
        for (int i = 0; i < heros.Count; i++)
        {
            go = GameObjectUtil.CreateItem(itemObj, this.tsContent);
            if (go != null)
            {
                sc = go.GetComponent<HeroItemCtrl>();
                this.ItemList.Add(sc);
                sc.SetData_Ins(heros[i].Token, this.OnItemClick);
            }
        }

        this.SetRedPoint();
    }

    /// <summary>
    /// Sorts by higher level first, then higher quality, then lower id. For example, heroes at
    /// levels 10 and 8 put the level-10 one first, and two level-8 heroes of quality 5 and 3 put
    /// quality 5 first; id breaks full ties.
    /// </summary>
    private int ListSort(Hero a, Hero b)
    {
        int r = b.Level.CompareTo(a.Level);
        if (r == 0)
        {
            r = b.Quality.CompareTo(a.Quality);
            if (r == 0)
            {
                r = a.id.CompareTo(b.id);
            }
        }
        return r;
    }

    /// <summary>
    /// Only the first three items get red points; with two heroes, only two are checked. Each item
    /// starts Normal, turns RedPoint when a free skill exists, and otherwise turns RedPoint when
    /// some equipment slot 1 to 4 is empty and free equipment fits it.
    /// </summary>
    private void SetRedPoint()
    {
        int sc = Mathf.Min(this.ItemList.Count, 3);
        for (int i = 0; i < sc; i++)
        {
            this.ItemList[i].SetState(HeroItemState.Normal);
            if (bnCommonHelper.HasFreeSkillForHero(PlayerMgr.Instance.Player, this.ItemList[i].Hero))
            {
                this.ItemList[i].SetState(HeroItemState.RedPoint);
                continue;
            } 

            for (int j = 1; j < 5; j++)
            {
                if (!this.ItemList[i].Hero.HasEquip(j) && bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, j))
                {
                    this.ItemList[i].SetState(HeroItemState.RedPoint);
                    break;
                }
            }
        }
    }

    #region Event

    private void OnBtnHeroClick()
    {
        this.ShowHeroList();
        // Setting isOn raises onValueChanged only if the toggle was off, so OnFilterAll runs only
        // in that case.
        this.goFilter.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
    }

    private void OnBtnBookClick()
    {
        MsgBoxMgr.Instance.ShowTipMessage("功能暂未开放");
    }

    private void OnBtnPlusClick()
    {
        MsgBoxMgr.Instance.ShowTipMessage("功能暂未开放");
    }

    private void OnItemClick(string token, int id)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("Hero/DlgHeroInfo", DlgGroup.Middle);
        DlgHeroInfo dlg = go.GetComponent<DlgHeroInfo>();
        if (dlg != null)
        {
            dlg.SetData(token, true, true);
            // Previous and next hooks let the detail dialog move through ItemList by reopening it
            // with the neighbouring hero's token.
            dlg.OnPreEvent = this.OnPreHero;
            dlg.OnNextEvent = this.OnNextHero;           
        }
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        // Changes that arrive while the list is inactive are ignored; they appear at the next
        // rebuild.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if (d is Hero)
        {
            for (int i = 0; i < this.ItemList.Count; i++)
            {
                // Compares the changed object's index with each item's hero token, refreshes the
                // first match and stops.
                if (((DataObject)d).Index == this.ItemList[i].heroToken)
                {
                    this.ItemList[i].RefreshData();
                    // Red points are recomputed only when the changed hero is among the first
                    // three, the only items that show them.
                    if (i < 3)
                    {
                        this.SetRedPoint();
                    }
                    break;
                }
            }
        }
    }

    private void OnPreHero(string nowToken)
    {
        for (int i = 0; i < this.ItemList.Count; i++)
        {
            if (nowToken.Equals(this.ItemList[i].heroToken))
            {
                // The first item has no previous, so the press does nothing; the id argument is
                // passed as 0.
                if (i > 0)
                {
                    this.OnItemClick(this.ItemList[i - 1].heroToken, 0);
                }                
            }            
        }
    }

    private void OnNextHero(string nowToken)
    {
        for (int i = 0; i < this.ItemList.Count; i++)
        {
            if (nowToken.Equals(this.ItemList[i].heroToken))
            {
                // The last item has no next, so the press does nothing.
                if (i != this.ItemList.Count - 1)
                {
                    this.OnItemClick(this.ItemList[i + 1].heroToken, 0);
                }                
            }
        }
    }

    /// <summary>
    /// Toggle child i drives filter i: child 0 shows all heroes, and children 1 to 6 show camps 1
    /// to 6.
    /// </summary>
    private void InitFilter()
    {
        this.goFilter.transform.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(this.OnFilterAll);
        this.goFilter.transform.GetChild(1).GetComponent<Toggle>().onValueChanged.AddListener(this.OnFilterCamp1);
        this.goFilter.transform.GetChild(2).GetComponent<Toggle>().onValueChanged.AddListener(this.OnFilterCamp2);
        this.goFilter.transform.GetChild(3).GetComponent<Toggle>().onValueChanged.AddListener(this.OnFilterCamp3);
        this.goFilter.transform.GetChild(4).GetComponent<Toggle>().onValueChanged.AddListener(this.OnFilterCamp4);
        this.goFilter.transform.GetChild(5).GetComponent<Toggle>().onValueChanged.AddListener(this.OnFilterCamp5);
        this.goFilter.transform.GetChild(6).GetComponent<Toggle>().onValueChanged.AddListener(this.OnFilterCamp6);
    }

    private void ApplyFilter(int filter)
    {
        for (int i = 0; i < this.ItemList.Count; i++)
        {
            // Filter 0 activates every item; otherwise only items whose Camp equals the filter
            // stay active, so filter 3 hides all but camp-3 heroes.
            this.ItemList[i].gameObject.SetActive(filter == 0 || filter == this.ItemList[i].Camp);
        }
    }

    private void OnFilterAll(bool val)
    {
        // Calls with false are ignored, so only a toggle being turned on applies its filter.
        if (val)
        {
            this.ApplyFilter(0);
        }
    }

    private void OnFilterCamp1(bool val)
    {
        if (val)
        {
            this.ApplyFilter(1);
        }
    }

    private void OnFilterCamp2(bool val)
    {
        if (val)
        {
            this.ApplyFilter(2);
        }
    }

    private void OnFilterCamp3(bool val)
    {
        if (val)
        {
            this.ApplyFilter(3);
        }
    }

    private void OnFilterCamp4(bool val)
    {
        if (val)
        {
            this.ApplyFilter(4);
        }
    }

    private void OnFilterCamp5(bool val)
    {
        if (val)
        {
            this.ApplyFilter(5);
        }
    }

    private void OnFilterCamp6(bool val)
    {
        if (val)
        {
            this.ApplyFilter(6);
        }
    }

    #endregion
}
