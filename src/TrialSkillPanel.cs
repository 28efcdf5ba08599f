/*
 * Holds three skill slots for a skill trial, each a skill gid with 0 meaning empty, and shows the
 * combo chance for slots 1-2 and 2-3. Every enable clears the slots. A slot button opens the skill
 * selection dialog, and dragging one slot onto another swaps their skills. Each change redraws
 * through ShowInfo and then calls onSkillChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cfg = Game.Config;
using Game.Config;
using Game;
using DraroTia;
using DraroTia.Battle;

/// <summary>
/// 技能试验信息
/// </summary>
public class TrialSkillPanel : MonoBehaviour
{
    public System.Action onSkillChanged;

    Transform tss1, tss2, tss3;
    SkillItemCtrl s1, s2, s3;

    Image imgCombo12, imgCombo23;
    Text txtCombo12, txtCombo23;

    Transform tsRedpoint2;
    Transform tsRedpoint3;

    /// <summary>
    /// Gids for slots 1 to 3 sit at indexes 0 to 2. Skills returns this same array, not a copy, so
    /// callers see later changes.
    /// </summary>
    int[] skills = new int[3];

    public int[] Skills {
        get {
            return skills;
        }
    }
    
    // Use this for initialization
    void Awake() {
        UICtrlPair uiKV = GetComponent<UICtrlPair>();

        tss1 = uiKV.GetCtrlComponent<Transform>("s1");
        tss2 = uiKV.GetCtrlComponent<Transform>("s2");
        tss3 = uiKV.GetCtrlComponent<Transform>("s3");

        s1 = tss1.Find("s").GetComponent<SkillItemCtrl>();
        s2 = tss2.Find("s").GetComponent<SkillItemCtrl>();
        s3 = tss3.Find("s").GetComponent<SkillItemCtrl>();

        tsRedpoint2 = tss2.Find("btn/redpoint");
        tsRedpoint3 = tss3.Find("btn/redpoint");

        // The lambdas read skills at click time, so after a swap each button passes the skill now
        // in its slot.
        tss1.Find("btn").GetComponent<Button>().onClick.AddListener(()=> {
            SelectSkill(this.skills[0], 1);
        });
        tss2.Find("btn").GetComponent<Button>().onClick.AddListener(() => {
            SelectSkill(this.skills[1], 2);
        });
        tss3.Find("btn").GetComponent<Button>().onClick.AddListener(() => {
            SelectSkill(this.skills[2], 3);
        });

        imgCombo12 = uiKV.GetCtrlComponent<Image>("imgcombo12");
        imgCombo23 = uiKV.GetCtrlComponent<Image>("imgcombo23");

        txtCombo12 = uiKV.GetCtrlComponent<Text>("txtcombo12");
        txtCombo23 = uiKV.GetCtrlComponent<Text>("txtcombo23");

        InitDrag();
    }

    void OnEnable()
    {
        SetData();
    }

    public void SetData()
    {
        for (int i = 0; i < this.skills.Length; i++)
        {
            this.skills[i] = 0;
        }

        ShowInfo();
    }

    void ShowInfo()
    {
        //技能
        SetSkillData(s1, this.skills[0], 0);
        SetSkillData(s2, this.skills[1], 0);
        SetSkillData(s3, this.skills[2], 0);
        
        // The chance is shown divided by 100 with two decimals, so 1234 reads 12.34%. The 2-3 pair
        // passes 0.8 where the 1-2 pair passes 1.0.
        int prob = BattleCalc.CalcSkillProb_Gid(skills[0], skills[1], 1.0f);
        imgCombo12.sprite = IconMgr.GetProbability(prob);
        txtCombo12.text = string.Format("{0:F2}%", prob/100.0f);

        prob = BattleCalc.CalcSkillProb_Gid(skills[1], skills[2], 0.8f);
        imgCombo23.sprite = IconMgr.GetProbability(prob);
        txtCombo23.text = string.Format("{0:F2}%", prob / 100.0f);
    }

    public void SetSkillData(SkillItemCtrl sc, int gid, int level)
    {
        // A gid of 0 or less hides the skill icon; ShowInfo passes level 0 in all three calls.
        sc.gameObject.SetActive(gid > 0);
        if (gid > 0)
            sc.SetData_Tmp(gid, level, null);
    }

    #region 拖拽功能

    Vector3[] slotPos;
    bool canExchaged = false;

    private void InitDrag()
    {
        // Home positions of the three slots, restored after every drag.
        slotPos = new Vector3[3];
        slotPos[0] = tss1.localPosition;
        slotPos[1] = tss2.localPosition;
        slotPos[2] = tss3.localPosition;

        #region ctrl 1
        // Only slot 1 gets DragCtrl and DropCtrl added here. Slots 2 and 3 are read with
        // GetComponent, so they must already carry both.
        tss1.gameObject.AddComponent<DragCtrl>();
        tss1.gameObject.AddComponent<DropCtrl>();

        DragCtrl dragCtrl = tss1.gameObject.GetComponent<DragCtrl>();
        // Ending a drag snaps all three slots back to their homes, so a move shows up only as a
        // swap of gids, not of transforms.
        dragCtrl.onEndDrag = this.SetPos;

        DropCtrl dropCtrl = tss1.gameObject.GetComponent<DropCtrl>();
        dropCtrl.onBatHeroDrop = delegate (GameObject target)
        {
            // A slot dropped onto itself is skipped.
            if (target != tss1.gameObject && target.tag == "SkillSlot")
            {
                this.Swap(target, tss1.gameObject);
            }
        };
        #endregion

        #region ctrl 2
        dragCtrl = tss2.gameObject.GetComponent<DragCtrl>();
        dragCtrl.onEndDrag = this.SetPos;

        dropCtrl = tss2.gameObject.GetComponent<DropCtrl>();
        dropCtrl.onBatHeroDrop = delegate (GameObject target)
        {
            if (target != tss2.gameObject && target.tag == "SkillSlot")
            {
                this.Swap(target, tss2.gameObject);
            }
        };
        #endregion

        #region ctrl 3
        dragCtrl = tss3.gameObject.GetComponent<DragCtrl>();
        dragCtrl.onEndDrag = this.SetPos;

        dropCtrl = tss3.gameObject.GetComponent<DropCtrl>();
        dropCtrl.onBatHeroDrop = delegate (GameObject target)
        {
            if (target != tss3.gameObject && target.tag == "SkillSlot")
            {
                this.Swap(target, tss3.gameObject);
            }
        };
        #endregion
    }

    private void SetPos()
    {
        tss1.localPosition = slotPos[0];
        tss2.localPosition = slotPos[1];
        tss3.localPosition = slotPos[2];
    }

    private void SelectSkill(int gid, int index)
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("Hero/DlgSelectSkill", DlgGroup.Middle);
        DlgSelectSkill dlgInfo = dlg.GetComponent<DlgSelectSkill>();
        if (dlgInfo != null)
        {
            // The dialog gets a copy of the current gids. Its callback gives the 1-based slot and
            // a skill token, and the slot changes only if the token is found in the player's
            // SkillMgr.
            dlgInfo.SetData_Normal(index, gid, new List<int>(this.skills), delegate (int i, string t)
            {
                Skill sk = (Skill)PlayerMgr.Instance.Player.SkillMgr.Query(t);
                if (sk != null)
                {   
                    this.skills[i - 1] = sk.gid;
                    ShowInfo();

                    if (onSkillChanged != null)
                        onSkillChanged();
                }
            });
        }
    }

    private void Swap(GameObject go1, GameObject go2)
    {
        int idx1 = GetIndex(go1);
        int idx2 = GetIndex(go2);

        // Both objects must be slots (index 1 to 3) for their gids to trade places; for example,
        // dropping slot 1 onto slot 3 swaps skills[0] and skills[2]. The redraw and onSkillChanged
        // happen either way.
        if (idx1 > 0 && idx2 > 0)
        {
            int gid = this.skills[idx1 - 1];
            this.skills[idx1 - 1] = this.skills[idx2 - 1];
            this.skills[idx2 - 1] = gid;
        }
        ShowInfo();

        if (onSkillChanged != null)
            onSkillChanged();
    }

    private int GetIndex(GameObject go)
    {
        // Returns the 1-based slot number, or 0 for any other object.
        if (go == tss1.gameObject)
        {
            return 1;
        }
        else if (go == tss2.gameObject)
        {
            return 2;
        }
        else if (go == tss3.gameObject)
        {
            return 3;
        }

        return 0;
    }
    #endregion
}
