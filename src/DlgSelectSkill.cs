using System;
using System.Collections.Generic;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks one of the player's skills for a slot: category 0 or the hero's type, no gid already in
/// the slots. A pick calls back with the slot index and the skill token and closes.
/// </summary>
public class DlgSelectSkill : MonoBehaviour
{
    private Transform tfContainer;
    private Text txtEmpty;

    private int sindex;
    private Action<int, string> onSelect;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfContainer = pair.GetCtrlComponent<Transform>("tfContainer");
        txtEmpty = pair.GetCtrlComponent<Text>("txtEmpty");
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(delegate { gameObject.SetActive(false); });
    }

    /// <summary>
    /// For a hero's slot: skills held by any hero are left out; gid is the slot's current skill (0: none).
    /// </summary>
    public void SetData_Hero(int heroType, int index, int gid, List<int> equippedGids, Action<int, string> select)
    {
        Show(heroType, index, gid, equippedGids, true, select);
    }

    /// <summary>
    /// For a trial slot: any category, and skills held by heroes count too, since a trial takes
    /// nothing off them.
    /// </summary>
    public void SetData_Normal(int index, int gid, List<int> slotGids, Action<int, string> select)
    {
        Show(-1, index, gid, slotGids, false, select);
    }

    private void Show(int heroType, int index, int gid, List<int> usedGids, bool freeOnly, Action<int, string> select)
    {
        sindex = index;
        onSelect = select;
        GameObjectUtil.ClearChildren(tfContainer);

        List<Skill> skills = new List<Skill>();
        foreach (Skill s in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (s.priv || (freeOnly && s.Used) || s.gid == gid || usedGids.Contains(s.gid))
            {
                continue;
            }
            int category = s.Info.category;
            if (heroType < 0 || category == 0 || category == heroType)
            {
                skills.Add(s);
            }
        }
        // Higher rank first, then by group.
        skills.Sort(delegate (Skill a, Skill b)
        {
            int r = b.Info.rank.CompareTo(a.Info.rank);
            return r != 0 ? r : a.gid.CompareTo(b.gid);
        });

        foreach (Skill s in skills)
        {
            GameObject go = DlgMgr.Instance.LoadDlg("Ctrl/SkillItem", tfContainer);
            go.name = s.Token;
            go.GetComponent<SkillItemCtrl>().SetData_Ins(s.Token, 0, OnItemClick);
        }
        txtEmpty.gameObject.SetActive(skills.Count == 0);
    }

    private void OnItemClick(string token)
    {
        gameObject.SetActive(false);
        if (onSelect != null)
        {
            onSelect(sindex, token);
        }
    }
}
