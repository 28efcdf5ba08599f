/*
 * Groups the player's heroes into rank-up sets and sends the checked sets in one request. ShowInfo
 * runs on every enable and after each successful rank-up: it sorts the heroes, builds each set of
 * one hero plus its materials, and keeps the created RankUpFastItem rows in items. OnBtnOk reads
 * those rows back through GetDB. The taken set keeps a hero from appearing in two sets.
 */
using System.Collections.Generic;
using Game.Config;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quick rank-up: one entry per hero that can rank up now with the material heroes it takes;
/// OK ranks up every checked entry. Redrawn each time it is shown.
/// </summary>
public class HeroRankUpDlg : MonoBehaviour
{
    private Transform tfContainer;
    private Text txtEmpty;
    private List<RankUpFastItem> items = new List<RankUpFastItem>();

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfContainer = pair.GetCtrlComponent<Transform>("tfContainer");
        txtEmpty = pair.GetCtrlComponent<Text>("txtEmpty");
        pair.GetCtrlComponent<Button>("btnok").onClick.AddListener(OnBtnOk);
        // Only hides the dialog; showing it again runs OnEnable, which rebuilds the list.
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(delegate { gameObject.SetActive(false); });
    }

    void OnEnable()
    {
        ShowInfo();
    }

    private void ShowInfo()
    {
        items.Clear();
        GameObjectUtil.ClearChildren(tfContainer);

        // Highest level first, as the hero list orders them; materials are taken from the lowest.
        List<Hero> heros = new List<Hero>();
        foreach (Hero h in PlayerMgr.Instance.Player.HeroMgr.Values)
        {
            heros.Add(h);
        }
        heros.Sort(delegate (Hero a, Hero b)
        {
            int r = b.Level.CompareTo(a.Level);
            // Heroes of equal level fall back to Index, so the order does not depend on how
            // HeroMgr enumerates its values.
            return r != 0 ? r : a.Index.CompareTo(b.Index);
        });

        HashSet<Hero> taken = new HashSet<Hero>();
        foreach (Hero h in heros)
        {
            // The rank's rankup_num heroes of the same id (group and rank) are the materials.
            int need = ConfigMgr.Instance.GetRankInfo(h.Quality).rankup_num;
            if (taken.Contains(h) || need <= 0 || ConfigHelper.GetNextHeroRank(h.hInfo.group, h.Quality) == 0)
            {
                continue;
            }
            List<Hero> lst = new List<Hero> { h };
            // The scan runs from the lowest-level end and stops once lst holds need + 1 heroes.
            // Example: need 2, with same-id heroes at levels 30, 10 and 5. The level-30 hero takes
            // 5, then 10. Both of those are then skipped as taken.
            for (int i = heros.Count - 1; i >= 0 && lst.Count <= need; i--)
            {
                if (heros[i] != h && heros[i].id == h.id && !taken.Contains(heros[i]))
                {
                    lst.Add(heros[i]);
                }
            }
            // With too few free copies, this hero gets no row and nothing is marked taken.
            if (lst.Count <= need)
            {
                continue;
            }
            taken.UnionWith(lst);
            RankUpFastItem item = DlgMgr.Instance.LoadDlg("Ctrl/RankUpFastItem", tfContainer).GetComponent<RankUpFastItem>();
            item.SetData(lst);
            items.Add(item);
        }
        txtEmpty.gameObject.SetActive(items.Count == 0);
    }

    private void OnBtnOk()
    {
        List<Dbase> lst = new List<Dbase>();
        foreach (RankUpFastItem item in items)
        {
            Dbase db = item.GetDB();
            // A row whose GetDB returns null is left out of the request.
            if (db != null)
            {
                lst.Add(db);
            }
        }
        if (lst.Count == 0)
        {
            MsgBoxMgr.Instance.ShowTipMessage("请选择要进阶的英雄");
            return;
        }
        Dbase req = new Dbase();
        req.Add("list", lst);
        GameSession.Instance.SendAsyn((int)RpcCmd.RankUp, req, RankUp_Callback);
    }

    private void RankUp_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            ShowInfo();
            MsgBoxMgr.Instance.ShowTipMessage("进阶成功");
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }
}
