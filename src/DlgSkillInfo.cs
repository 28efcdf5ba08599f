/*
 * Skill detail panel. SetData resolves a skill id from group and level, then fills the name and
 * rank in the rank's colour, the cost, the level with a max marker, the category, four ratio
 * lines, the texts and the tag icons. SetData_ID maps a skill id back to its group and grade.
 * Take-off and replace appear only when hasFunc is set; they report the slot (and group) to their
 * callbacks, then close the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class DlgSkillInfo : MonoBehaviour
{
    private Text txtName;
    private Text txtRank;
    private SkillItemCtrl skillCtrl;
    private Text txtCost;
    private Text txtLevel;
    private Text txtType;
    private Text txtAttack;
    private Text txtAgi;
    private Text txtStr;
    private Text txtMag;

    private Text txtDesc;
    private Text txtGuide;
    private Button btnTakeOff;
    private Button btnReplace;
    private Button btnClose;

    //技能标签
    private List<Image> tagImgList;

    /// <summary>
    /// sindex is the slot index, passed back unchanged to both callbacks.
    /// </summary>
    private int gid; //武功组
    private int sindex;

    /// <summary>
    /// Take-off gets only the slot index, while replace gets the group and the slot.
    /// </summary>
    public Action<int> OnTakeOffEvent;
    public Action<int,int> OnReplaceEvent;//gid, slot index

    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();

        txtName = pair.GetCtrlComponent<Text>("name");
        txtRank = pair.GetCtrlComponent<Text>("rank");
        skillCtrl = pair.GetCtrlComponent<SkillItemCtrl>("icon");
        txtCost = pair.GetCtrlComponent<Text>("cost");
        txtLevel = pair.GetCtrlComponent<Text>("level");
        txtType = pair.GetCtrlComponent<Text>("type");
        txtAttack = pair.GetCtrlComponent<Text>("pattack");
        txtAgi = pair.GetCtrlComponent<Text>("pagi");
        txtStr = pair.GetCtrlComponent<Text>("pstr");
        txtMag = pair.GetCtrlComponent<Text>("pmag");
        txtDesc = pair.GetCtrlComponent<Text>("desc");
        txtGuide = pair.GetCtrlComponent<Text>("guide");
        btnTakeOff = pair.GetCtrlComponent<Button>("btntakeoff");
        btnReplace = pair.GetCtrlComponent<Button>("btnreplace");
        btnClose = pair.GetCtrlComponent<Button>("btnclose");

        btnTakeOff.onClick.AddListener(OnBtnTakeOff);
        btnReplace.onClick.AddListener(OnBtnReplace);
        btnClose.onClick.AddListener(OnBtnClose);
        EventTriggerListener.Get(pair.GetCtrl("bg")).onPointerClick.AddListener(delegate (PointerEventData d) { this.gameObject.SetActive(false); });

        // Tag images are gathered once, in child order, so the number of children caps how many
        // tags can show.
        Transform skillTagList = pair.GetCtrlComponent<Transform>("taglist");
        tagImgList = new List<Image>();
        for (int i = 0; i < skillTagList.childCount; i++)
        {
            tagImgList.Add(skillTagList.GetChild(i).GetComponent<Image>());
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// level defaults to 1 and is combined with the group by ConfigHelper to find the concrete
    /// skill id.
    /// </summary>
    public void SetData(int skillgid, int index, int level = 1, bool hasFunc = false)
    {
        this.sindex = index;
        this.gid = skillgid;

        int skillid = ConfigHelper.GetSkillID(gid, level);
        SkillInfo conf = ConfigMgr.Instance.GetSkillInfo(skillid);

        RankInfo rinfo = ConfigMgr.Instance.GetRankInfo(conf.rank);

        // The rank colour is placed after '#' in a rich-text color tag, so config has to store it
        // as bare hex digits.
        txtName.text = string.Format("<color=#{0}>{1}</color>", rinfo.color, conf.name);
        txtRank.text = string.Format("<color=#{0}>{1}</color>", rinfo.color, rinfo.name);
        skillCtrl.SetData_ID(skillid, null);

        // Vitality is divided by 100 and rounded with Math.Round's default to-even rule: 250 gives
        // 2.5, which rounds to 2, while 350 gives 4.
        txtCost.text = string.Format("施放真气：{0}格", (int)Math.Round(conf.vitality / 100.0f));
        txtLevel.text = string.Format("武功等级：{0}", level);
        // The max marker is added only when this level equals the group's highest level.
        if (ConfigHelper.GetHighestLvlInSkillGroup(gid) == level)
        {
            txtLevel.text += "（MAX）";
        }
        txtType.text = string.Format("武功类型：{0}", SkillCategoryDefine.GetName(conf.category));
        // Ratios are stored in tenths of a percent, so 125 shows as 12.50%.
        SetProp(txtAttack, conf.attack_ratio, "攻击加成：{0:F2}%");
        SetProp(txtAgi, conf.agi_ratio, "身法加成：{0:F2}%");
        SetProp(txtStr, conf.str_ratio, "筋骨加成：{0:F2}%");
        SetProp(txtMag, conf.magi_ratio, "内力加成：{0:F2}%");
        // This must run after all four SetProp calls because it checks whether they left their
        // lines active.
        SetEmptyProp();
        txtDesc.text = conf.desc;
        txtGuide.text = conf.guide;

        this.btnTakeOff.gameObject.SetActive(hasFunc);
        this.btnReplace.gameObject.SetActive(hasFunc);

        SetSkillTag(conf.label);
    }

    public void SetData_ID(int skillid, int index, bool hasFunc = false)
    {
        SkillInfo conf = ConfigMgr.Instance.GetSkillInfo(skillid);
        SetData(conf.group, index, conf.grade, hasFunc);
    }

    private void SetProp(Text txt, int ratio, string str)
    {
        // A zero or negative ratio hides the line and leaves its old text.
        if (ratio > 0)
        {
            txt.text = string.Format(str, ratio / 10.0f);
            txt.gameObject.SetActive(true);
        }
        else
        {
            txt.gameObject.SetActive(false);
        }
    }

    private void SetEmptyProp()
    {
        // When all four lines are hidden, the attack line is reused for a placeholder; the next
        // SetData overwrites or hides it again.
        if (!txtAttack.gameObject.activeSelf && !txtAgi.gameObject.activeSelf && !txtStr.gameObject.activeSelf && !txtMag.gameObject.activeSelf)
        {
            txtAttack.text = "无";
            txtAttack.gameObject.SetActive(true);
        }
    }

    void SetSkillTag(string StrTag)
    {
        try
        {
            // The label is ints split on '#': with three images, "3#0#5" shows tag 3, hides the
            // second image for the 0 and shows tag 5. Any exception is swallowed, leaving images
            // updated only up to that point.
            var tagList = Game.Config.ConfigHelper.SplitToIntList(StrTag, '#');
            for (int i = 0; i < tagImgList.Count; i++)
            {
                if (i<tagList.Count && tagList[i]>0)
                {
                    tagImgList[i].gameObject.SetActive(true);
                    tagImgList[i].sprite = IconMgr.GetSkillTag(tagList[i].ToString());
                }
                else
                {
                    tagImgList[i].gameObject.SetActive(false);
                }
            }
            
        }
        catch { }
    }

    private void OnBtnTakeOff( )
    {
        if (null != OnTakeOffEvent)
        {
            // The callback runs first, then the panel hides whether or not a callback was set.
            OnTakeOffEvent(sindex);
        }
        this.gameObject.SetActive(false);
    }

    private void OnBtnReplace()
    {
        if (null != OnReplaceEvent)
        {
            OnReplaceEvent(gid, sindex);
        }
        this.gameObject.SetActive(false);
    }

    private void OnBtnClose()
    {
        this.gameObject.SetActive(false);
    }
}
