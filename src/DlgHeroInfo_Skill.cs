/*
 * Shows a hero's three skill slots and the combo chances between neighbouring slots, and handles
 * selecting, removing and swapping skills. SetData stores the hero, a callback and whether
 * swapping is allowed, then ShowInfo fills the slots. ShowInfo also computes two percentages from
 * the skills' configured ids at the hero's vitality level. Slot 1 can be viewed but not replaced
 * or removed, and slots 2 and 3 can be dragged onto a skill slot to request a swap. Every
 * successful take-off, select or swap reply calls ShowInfo, so the view redraws from the hero's
 * current skill tokens.
 */
using System;
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class DlgHeroInfo_Skill : MonoBehaviour
{
    private Transform tss1;
    private Transform tss2;
    private Transform tss3;
    private SkillItemCtrl s1;
    private SkillItemCtrl s2;
    private SkillItemCtrl s3;
    private Image imgCombo12;
    private Image imgCombo23;
    private Text txtCombo12;
    private Text txtCombo23;
    private Transform tsRedpoint2;
    private Transform tsRedpoint3;

    // event
    private Action<int, string> OnSetSkillEvent;

    // data
    private Hero hero;
    /// <summary>
    /// Local positions of the three slots, captured in Awake before any drag; SetPos uses them to
    /// snap dragged slots back.
    /// </summary>
    private Vector3[] slotPos;

    /// <summary>
    /// Set from SetData; false keeps slots 2 and 3 from being swapped by dragging.
    /// </summary>
    private bool canExchaged;

    /// <summary>
    /// InitDrag must run after tss1 to tss3 are bound, because it reads their positions and
    /// components.
    /// </summary>
    void Awake()
    {
        #region UICtrlPair
        UICtrlPair pair = this.GetComponent<UICtrlPair>();

        this.tss1 = pair.GetCtrlComponent<Transform>("s1");
        this.tss2 = pair.GetCtrlComponent<Transform>("s2");
        this.tss3 = pair.GetCtrlComponent<Transform>("s3");

        s1 = this.tss1.Find("s").GetComponent<SkillItemCtrl>();
        s2 = this.tss2.Find("s").GetComponent<SkillItemCtrl>();
        s3 = this.tss3.Find("s").GetComponent<SkillItemCtrl>();

        this.tsRedpoint2 = this.tss2.Find("btn/redpoint");
        this.tsRedpoint3 = this.tss3.Find("btn/redpoint"); 

        this.tss1.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnS1Click);
        this.tss2.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnS2Click);
        this.tss3.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnS3Click);

        this.imgCombo12 = pair.GetCtrlComponent<Image>("imgcombo12");
        this.imgCombo23 = pair.GetCtrlComponent<Image>("imgcombo23");

        this.txtCombo12 = pair.GetCtrlComponent<Text>("txtcombo12");
        this.txtCombo23 = pair.GetCtrlComponent<Text>("txtcombo23");

        this.InitDrag();
        #endregion
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// canEx defaults to true; passing false disables drag-to-swap while clicks still work.
    /// </summary>
    public void SetData(Hero h, Action<int,string> SetSkillEvent, bool canEx = true)
    {
        this.hero = h;
        this.OnSetSkillEvent = SetSkillEvent;
        this.canExchaged = canEx;
        this.ShowInfo();
    }

    private void ShowInfo()
    {
        // Slot 1 gets no red-point transform, so it never shows one.
        this.SetSkillData(this.s1, null, 1, this.hero.S1, this.hero.VitalityLevel);
        this.SetSkillData(this.s2, this.tsRedpoint2, 2, this.hero.S2, this.hero.VitalityLevel);
        this.SetSkillData(this.s3, this.tsRedpoint3, 3, this.hero.S3, this.hero.VitalityLevel);

        // Each skill token is resolved to its configured id at the hero's vitality level. When
        // Query returns null the id is 0, and that 0 still goes into the probability calculation.
        Skill skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(this.hero.S1);
        int skillFirstId = (skill == null) ? 0 : Game.Config.ConfigHelper.GetSkillID(skill.gid, this.hero.VitalityLevel);
        skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(this.hero.S2);
        int skillSecondId = (skill == null) ? 0 : Game.Config.ConfigHelper.GetSkillID(skill.gid, this.hero.VitalityLevel);
        skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(this.hero.S3);
        int thirdId = (skill == null) ? 0 : Game.Config.ConfigHelper.GetSkillID(skill.gid, this.hero.VitalityLevel);

        // The pair of slots 1 and 2 uses factor 1, and the pair of slots 2 and 3 uses 0.8. p picks
        // the icon and is shown divided by 100 with two decimals; for example, p = 1250 gives
        // "12.50%".
        int p = DraroTia.Battle.BattleCalc.CalcSkillProb(skillFirstId, skillSecondId, 1);

        this.imgCombo12.sprite = IconMgr.GetProbability(p);
        this.txtCombo12.text = string.Format("{0:F2}%", p / 100f);

        p = DraroTia.Battle.BattleCalc.CalcSkillProb(skillSecondId, thirdId, 0.8f);
        this.imgCombo23.sprite = IconMgr.GetProbability(p);
        this.txtCombo23.text = string.Format("{0:F2}%", p / 100f);
    }

    /// <summary>
    /// A filled slot shows the skill at the given level, disables raycasts on it and hides its red
    /// point. An empty slot hides the icon and may light the red point when the player has a free
    /// skill for this hero.
    /// </summary>
    public void SetSkillData(SkillItemCtrl sc, Transform tsRepoint, int sindex, string stoken, int level)
    {
        if (!string.IsNullOrEmpty(stoken))
        {
            sc.SetData_Ins(stoken, level);
            sc.gameObject.SetActive(true);
            sc.SetRaycastTarget(false);

            if (tsRepoint != null)
            {
                tsRepoint.gameObject.SetActive(false);
            }
        }
        else
        {
            sc.gameObject.SetActive(false);                   
            // Slot 3 stays dark while slot 2 is empty; if both are empty, only slot 2 can show the
            // point.
            if (sindex == 3 && !this.hero.HasSkill(2))
            {
                if (tsRepoint != null)
                {
                    tsRepoint.gameObject.SetActive(false);
                }
            }
            else
            {
                if (tsRepoint != null)
                {
                    tsRepoint.gameObject.SetActive(bnCommonHelper.HasFreeSkillForHero(PlayerMgr.Instance.Player, this.hero));
                }
            }                        
        }
    }

    #region Event

    /// <summary>
    /// Slot 1 opens its info with hasfunc false, so no take-off or replace actions are offered; an
    /// empty slot opens the picker with gid 0.
    /// </summary>
    private void OnS1Click()
    {
        if (this.hero.HasSkill(1))
        {
            this.ShowSkillInfo(this.hero.S1, 1, false);
        }
        else
        {
            this.SelectSkill(0, 1);
        }
    }

    private void OnS2Click()
    {
        if (this.hero.HasSkill(2))
        {
            this.ShowSkillInfo(this.hero.S2, 2, true);
        }
        else 
        {
            this.SelectSkill(0, 2);
        }
    }

    private void OnS3Click()
    {
        if (this.hero.HasSkill(3))
        {
            this.ShowSkillInfo(this.hero.S3, 3, true);
        }
        else 
        {
            this.SelectSkill(0, 3);
        }
    }


    /// <summary>
    /// Only slots 2 and 3 get drag and drop handlers, so slot 1 can never be dragged.
    /// </summary>
    private void InitDrag()
    {
        this.slotPos = new Vector3[3];
        this.slotPos[0] = this.tss1.localPosition;
        this.slotPos[1] = this.tss2.localPosition;
        this.slotPos[2] = this.tss3.localPosition;

        DragCtrl ctrl = this.tss2.GetComponent<DragCtrl>();
        // After any drag the slots snap back to their saved positions; a successful swap changes
        // what the slots show, not where they sit.
        ctrl.onEndDrag = this.SetPos;
        DropCtrl dc = this.tss2.GetComponent<DropCtrl>();
        dc.onBatHeroDrop = delegate(GameObject target)
        {
            // Dropping on the same slot, or on an object not tagged "SkillSlot", does nothing, and
            // nothing happens while canExchaged is false.
            if (this.canExchaged && target != this.tss2.gameObject && target.tag == "SkillSlot")
            {
                this.ExchageSkill();
            }
        };

        ctrl = this.tss3.GetComponent<DragCtrl>();
        ctrl.onEndDrag = this.SetPos;
        dc = this.tss3.GetComponent<DropCtrl>();
        dc.onBatHeroDrop = delegate(GameObject target)
        {
            if (this.canExchaged && target != this.tss3.gameObject && target.tag == "SkillSlot")
            {
                this.ExchageSkill();
            }
        };
    }

    private void SetPos()
    {
        this.tss2.localPosition = this.slotPos[1];
        this.tss3.localPosition = this.slotPos[2];
    }


    /// <summary>
    /// The token is resolved through the player's skill manager to get the gid for the dialog. When
    /// hasfunc is true, the replace hook reopens the picker with the arguments the dialog supplies.
    /// </summary>
    private void ShowSkillInfo(string stoken, int index, bool hasfunc)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        DlgSkillInfo dlg = go.GetComponent<DlgSkillInfo>();
        if (dlg != null)
        {
            Skill skill = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(stoken);
            dlg.SetData(skill.gid, index, this.hero.VitalityLevel, hasfunc);
            if (hasfunc)
            {
                dlg.OnTakeOffEvent = this.OnTakeOffSkill;
                dlg.OnReplaceEvent = this.SelectSkill;
            }
        }
    }

    #endregion

    #region TakeOffRpc

    private void OnTakeOffSkill(int index)
    {
        // Index 1 is refused locally with a message and no request is sent, matching OnS1Click,
        // which never offers removal.
        if (index == 1)
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, "自带技能无法卸下！");
            return;
        }
        Dbase db = new Dbase();
        db.Add("token", this.hero.Token);
        db.Add("index", index);
        // The reply goes to TakeOff_Callback, which redraws the slots on success.
        GameSession.Instance.SendAsyn(3104, db, this.TakeOff_Callback);
    }

    private void TakeOff_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            this.ShowInfo();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    #endregion

    #region SetSkill

    private void SelectSkill(int gid, int index)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("Hero/DlgSelectSkill", DlgGroup.Middle);
        DlgSelectSkill dlg = go.GetComponent<DlgSelectSkill>();
        if (dlg != null)
        {
            // Passes the hero type, the target slot, the current gid and the player's skill gid
            // list for this hero; the chosen token arrives in OnSelectSkill.
            dlg.SetData_Hero(this.hero.hInfo.type, index, gid, bnCommonHelper.GetHeroSkillGidList(PlayerMgr.Instance.Player, this.hero), this.OnSelectSkill);
        }
    }

    private void OnSelectSkill(int index, string stoken)
    {
        // Same local guard as take-off: a change to slot 1 is never sent to the server.
        if (index == 1)
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, "自带技能无法替换！");
            return;
        }
        Dbase db = new Dbase();
        db.Add("htoken", this.hero.Token);
        db.Add("index", index);
        db.Add("stoken", stoken);
        GameSession.Instance.SendAsyn(3103, db, this.SetSkill_Callback);
    }

    private void SetSkill_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            this.ShowInfo();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    #endregion

    #region ExchageSkill

    /// <summary>
    /// Only the hero token is sent; the request names no slots, so which skills move is left to the
    /// reply.
    /// </summary>
    private void ExchageSkill()
    {
        Dbase db = new Dbase();
        db.Add("token", this.hero.Token);
        GameSession.Instance.SendAsyn(3108, db, this.ExchageSkill_Callback);
    }

    private void ExchageSkill_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            this.ShowInfo();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    #endregion
}
