using System;
using Game.Config;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill icon: frame by rank, icon and name, from an owned skill, a skill group or a skill id.
/// Level 0 shows the group's row instead of a concrete level.
/// </summary>
public class SkillItemCtrl : MonoBehaviour
{
    private Button btnFrame;
    private Image imgIcon;
    private Text txtName;
    private GameObject goRedPoint;

    private string token = string.Empty;
    private Action<string> onClick;

    public string skillToken
    {
        get { return token; }
    }

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        btnFrame = pair.GetCtrlComponent<Button>("frame");
        imgIcon = pair.GetCtrlComponent<Image>("icon");
        txtName = pair.GetCtrlComponent<Text>("name");
        goRedPoint = pair.GetCtrl("redpoint");
        btnFrame.onClick.AddListener(OnBtnFrameClick);
    }

    /// <summary>
    /// An owned skill by token; clicks report the token.
    /// </summary>
    public void SetData_Ins(string stoken, int level, Action<string> click = null)
    {
        Skill skill = PlayerMgr.Instance.Player.SkillMgr.Query(stoken) as Skill;
        if (skill == null)
        {
            throw new Exception(string.Format("找不到技能{0}", stoken));
        }
        SetData_Tmp(skill.gid, level, click);
        token = stoken;
    }

    /// <summary>
    /// A skill group at a level (0: the group's row); clicks report an empty token.
    /// </summary>
    public void SetData_Tmp(int gid, int level, Action<string> click)
    {
        SkillInfo info = level > 0 ? ConfigMgr.Instance.GetSkillInfo(ConfigHelper.GetSkillID(gid, level)) : null;
        Show(info ?? ConfigHelper.GetSkillGroupInfo(gid), click);
    }

    public void SetData_ID(int skillId, Action<string> click)
    {
        Show(ConfigMgr.Instance.GetSkillInfo(skillId), click);
    }

    public void SetRaycastTarget(bool enable)
    {
        btnFrame.image.raycastTarget = enable;
    }

    public void SetRedPoint(bool show)
    {
        goRedPoint.SetActive(show);
    }

    private void Show(SkillInfo info, Action<string> click)
    {
        if (info == null)
        {
            throw new Exception("找不到技能配置信息");
        }
        token = string.Empty;
        onClick = click;
        btnFrame.image.sprite = IconMgr.GetComFrame(info.rank.ToString());
        // Skill icons are kept per group, where IconMgr keeps its other icons.
        imgIcon.sprite = Resources.Load<Sprite>("Icon/Skill/" + info.group);
        RankInfo rinfo = ConfigMgr.Instance.GetRankInfo(info.rank);
        txtName.text = rinfo == null ? info.name : string.Format("<color=#{0}>{1}</color>", rinfo.color, info.name);
        goRedPoint.SetActive(false);
    }

    private void OnBtnFrameClick()
    {
        if (onClick != null)
        {
            onClick(token);
        }
    }
}
