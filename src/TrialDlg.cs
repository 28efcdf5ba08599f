using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DraroTia.Business;
using Game.Config;

/// <summary>
/// 试炼 (the world tab's training): three skills are picked in the skill panel, and each change
/// checks them against the current trial (Profile.Trial): rank count, both combo odds, categories.
/// </summary>
public class TrialDlg : MonoBehaviour
{
    private TrialSkillPanel panel;
    private Text nameTxt;
    private Text descTxt;
    private Text rankTxt;
    private Text catTxt;
    private Text prob2Txt;
    private Text prob3Txt;
    private Text resultTxt;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        panel = cp.GetCtrlComponent<TrialSkillPanel>("SkillPanel");
        nameTxt = cp.GetCtrlComponent<Text>("NameTxt");
        descTxt = cp.GetCtrlComponent<Text>("DescTxt");
        rankTxt = cp.GetCtrlComponent<Text>("RankTxt");
        catTxt = cp.GetCtrlComponent<Text>("CatTxt");
        prob2Txt = cp.GetCtrlComponent<Text>("Prob2Txt");
        prob3Txt = cp.GetCtrlComponent<Text>("Prob3Txt");
        resultTxt = cp.GetCtrlComponent<Text>("ResultTxt");
        cp.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(() => gameObject.SetActive(false));
        panel.onSkillChanged = ShowInfo;
    }

    private void OnEnable()
    {
        // The panel clears its slots when shown, after this (a parent is enabled first), so the
        // check clears its live array now to stay in step.
        System.Array.Clear(panel.Skills, 0, panel.Skills.Length);
        ShowInfo();
    }

    private void ShowInfo()
    {
        TrialInfo info = ConfigMgr.Instance.GetTrialInfo(PlayerMgr.Instance.Player.Profile.Trial);
        int rCnt, prob2, prob3;
        List<int> catLst;
        bool ok = bnCommonHelper.CheckTrial(info, panel.Skills, out rCnt, out prob2, out prob3, out catLst);
        if (info == null)
        {
            nameTxt.text = "试炼已全部完成";
            descTxt.text = rankTxt.text = catTxt.text = prob2Txt.text = prob3Txt.text = resultTxt.text = string.Empty;
            return;
        }
        nameTxt.text = info.name;
        descTxt.text = info.desc;
        RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.require_rank);
        rankTxt.text = string.Format("{0}以上武功：{1}/{2}", rank != null ? rank.name : info.require_rank.ToString(), rCnt, info.require_rank_num);
        List<string> cats = new List<string>();
        foreach (int cat in info.Categories)
        {
            cats.Add(SkillCategoryDefine.GetName(cat));
        }
        catTxt.text = "类别要求：" + (cats.Count > 0 ? string.Join("、", cats) : "无");
        prob2Txt.text = string.Format("一二连携：{0:F2}%（需{1:F2}%）", prob2 / 100.0f, info.require_probability_2 / 100.0f);
        prob3Txt.text = string.Format("二三连携：{0:F2}%（需{1:F2}%）", prob3 / 100.0f, info.require_probability_3 / 100.0f);
        resultTxt.text = ok ? "条件达成" : "条件未达成";
    }
}
