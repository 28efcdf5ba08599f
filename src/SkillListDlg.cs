/*
 * Skill list page that builds one SkillItemCtrl for each non-private skill of the player and
 * tracks which skills are still unviewed. SetData rebuilds the list from PlayerMgr, sorted by
 * category and then by rank, and items for unchecked skills show a red point. Clicking an item
 * opens the skill info dialog. On the first view it also marks the skill checked and clears its
 * red point through the kept lstItems list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift.Server;
using Swift.Lib;
using DraroTia;
using Game;
using ProjectS.Game;

/// <summary>
/// 功法页面
/// </summary>
public class SkillListDlg : MonoBehaviour
{
    private Transform tfContainer;

    private Button btnBack;

    List<SkillItemCtrl> lstItems;

    //初始化
    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();

        tfContainer = cp.GetCtrlComponent<Transform>("tfContainer");

        btnBack = cp.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(OnBtnBack);

        lstItems = new List<SkillItemCtrl>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    public void SetData()
    {
        LoadSkillList();
    }

    /// <summary>
    /// 加载功法列表
    /// </summary>
    private void LoadSkillList()
    {
        // Both the tracked list and the child objects are cleared, so lstItems matches the rows on
        // screen.
        lstItems.Clear();

        GameObjectUtil.ClearChildren(tfContainer);

        List<Skill> lstSkill = new List<Skill>();
        //循环添加每个item
        foreach (Skill skill in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (skill.priv)
            {
                continue;
            }
            lstSkill.Add(skill);
        }

        lstSkill.Sort(Sort);

        for (int i = 0; i < lstSkill.Count; ++i)
        {
            AddItem(lstSkill[i]);
        }

    }

    //做个排序
    private int Sort(Skill a, Skill b)
    {
        // Category ascending, then rank descending: category 1 rank 3 comes before category 1 rank
        // 2, which comes before category 2 rank 5.
        int result = a.Info.category.CompareTo(b.Info.category);
        if (result == 0)
        {
            //品质
            result = b.Info.rank.CompareTo(a.Info.rank);
        }
        return result;
    }

    private void AddItem(Skill skill)
    {        
        GameObject go = DlgMgr.Instance.LoadDlg("Ctrl/SkillItem", tfContainer);
        SkillItemCtrl skillItemCtrl = go.GetComponent<SkillItemCtrl>();
        // An item without a SkillItemCtrl stays in the container but is not tracked, so it never
        // gets data, a red point or click handling.
        if (skillItemCtrl != null)
        {
            skillItemCtrl.SetData_Ins(skill.Token, 0, OnItemClick);
            lstItems.Add(skillItemCtrl);

            if (!skill.IsCheck)
            {
                skillItemCtrl.SetRedPoint(true);
            }
        }
    }

    private void OnItemClick(string token)
    {        
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        DlgSkillInfo dlgSkillInfo = go.GetComponent<DlgSkillInfo>();
        if (dlgSkillInfo != null)
        {
            Skill skill = PlayerMgr.Instance.Player.SkillMgr.Query(token) as Skill;
            if (skill == null)
            {
                return;
            }

            if (!skill.IsCheck)
            {
                // Setting IsCheck here keeps the red point hidden on the next rebuild as well.
                skill.IsCheck = true;

                HideRedPoint(token);
            }
            dlgSkillInfo.SetData(skill.gid, 0, 1);
        }
    }    

    private void HideRedPoint(string token)
    {
        for (int i = 0; i < lstItems.Count; ++i)
        {
            if (lstItems[i].skillToken == token)
            {
                lstItems[i].SetRedPoint(false);
            }
        }
    }

    private void OnBtnBack()
    {
        gameObject.SetActive(false);
    }
}
