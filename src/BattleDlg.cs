/*
 * Plays a battle report as timed UI steps. SetData resets the panel and starts the Play coroutine
 * with a new id. Play walks fights, rounds and steps, hands each step to PlayStep and waits frame
 * by frame for the seconds it returns, unless skip is set. PlayStep drives one side's HeroCtrl,
 * HpCtrl and EnergyCtrl, and the per-side buff dictionary that ShowBuffs and AddBuff also fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using Game.Config;

/// <summary>
/// 战斗界面: plays a BattleReport's data step by step over frames, one HeroCtrl, HpCtrl and
/// EnergyCtrl a side and one BuffCtrl per buff; each step waits as long as its animation.
/// The close button appears at the end and runs the onEnd given to SetData.
/// </summary>
public class BattleDlg : MonoBehaviour
{
    private HeroCtrl[] heroes;
    private HpCtrl[] hps;
    private EnergyCtrl[] energies;
    private Transform[] buffLsts;
    private GameObject buffPrefab;
    private Text roundTxt;
    private Text infoTxt;
    private Text resultTxt;
    private GameObject skipBtn;
    private GameObject closeBtn;

    // Per side (0 left, 1 right): the fighter shown, its energy cap and its buffs by id.
    private int[] fighterIdx = new int[2];
    private int[] energyCost = new int[2];
    private Dictionary<int, BuffCtrl>[] buffs = { new Dictionary<int, BuffCtrl>(), new Dictionary<int, BuffCtrl>() };
    /// <summary>
    /// Set by the skip button and cleared only by SetData. Once true, every wait in Play ends
    /// without yielding, so the rest of the report runs through to the result in the same frame.
    /// </summary>
    private bool skip;
    /// <summary>
    /// Play keeps the value it was started with and compares it with this field at each round, at
    /// each step and at the end.
    /// </summary>
    private int playId; // a new SetData stops the playback still running
    private Action onEnd;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        heroes = new HeroCtrl[] { cp.GetCtrlComponent<HeroCtrl>("LeftHero"), cp.GetCtrlComponent<HeroCtrl>("RightHero") };
        hps = new HpCtrl[] { cp.GetCtrlComponent<HpCtrl>("LeftHp"), cp.GetCtrlComponent<HpCtrl>("RightHp") };
        energies = new EnergyCtrl[] { cp.GetCtrlComponent<EnergyCtrl>("LeftEnergy"), cp.GetCtrlComponent<EnergyCtrl>("RightEnergy") };
        buffLsts = new Transform[] { cp.GetCtrlComponent<Transform>("LeftBuffLst"), cp.GetCtrlComponent<Transform>("RightBuffLst") };
        buffPrefab = cp.GetCtrl("BuffItem");
        roundTxt = cp.GetCtrlComponent<Text>("RoundTxt");
        infoTxt = cp.GetCtrlComponent<Text>("InfoTxt");
        resultTxt = cp.GetCtrlComponent<Text>("ResultTxt");
        skipBtn = cp.GetCtrl("SkipBtn");
        closeBtn = cp.GetCtrl("CloseBtn");
        skipBtn.GetComponent<Button>().onClick.AddListener(() => skip = true);
        closeBtn.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            gameObject.SetActive(false);
            if (onEnd != null)
            {
                onEnd();
            }
        });

        // Each side enters from its own edge, lunges towards the other and is knocked back.
        for (int s = 0; s < 2; s++)
        {
            float dir = s == 0 ? 1f : -1f;
            // Indexes 0, 1 and 2 are used as enter, lunge and knock-back in the order
            // GetComponents returns them, so each hero needs at least three TweenPosition
            // components in that order.
            TweenPosition[] tps = heroes[s].GetComponents<TweenPosition>();
            // dir mirrors the x offsets for the right side: the left hero starts 400 to the left
            // and lunges 80 to the right, and the right hero does the opposite.
            tps[0].from = new Vector3(-400f * dir, 0f, 0f);
            tps[0].duration = 0.5f;
            tps[1].to = new Vector3(80f * dir, 0f, 0f);
            tps[1].pingPong = true;
            tps[2].to = new Vector3(-20f * dir, 0f, 0f);
            tps[2].pingPong = true;
            heroes[s].transform.Find("DmgTxt").GetComponent<TweenPosition>().to = new Vector3(0f, 60f, 0f);
        }
    }

    public void SetData(Dbase report, Action onEnd = null)
    {
        this.onEnd = onEnd;
        skip = false;
        skipBtn.SetActive(true);
        closeBtn.SetActive(false);
        resultTxt.text = roundTxt.text = infoTxt.text = string.Empty;
        // The older coroutine is not stopped here; it ends at its next playId check.
        StartCoroutine(Play(report, ++playId));
    }

    private IEnumerator Play(Dbase report, int id)
    {
        bool[] isNpc = { report.QueryInt("leftNpc") != 0, report.QueryInt("rightNpc") != 0 };
        // -1 matches no index, so both sides enter in the first fight.
        fighterIdx[0] = fighterIdx[1] = -1;
        foreach (Dbase fight in report.QueryDbaseList("fights"))
        {
            infoTxt.text = string.Format("第{0}场", fight.QueryInt("index") + 1);
            float wait = 0f;
            for (int s = 0; s < 2; s++)
            {
                Dbase hero = (Dbase)fight[s == 0 ? "left" : "right"];
                ShowBuffs(s, hero.QueryDbaseList("buffs"));
                // energyCost is stored before ShowEnergy runs, because ShowEnergy divides by it.
                energyCost[s] = hero.QueryInt("cost");
                ShowEnergy(s, hero.QueryInt("energy"));
                // The survivor of the last fight stays; a new fighter enters with its own hp.
                if (hero.QueryInt("index") != fighterIdx[s])
                {
                    fighterIdx[s] = hero.QueryInt("index");
                    // The shown order is the 0-based fighter index plus one, so index 2 shows as
                    // 3.
                    heroes[s].SetData(hero.QueryInt("id"), fighterIdx[s] + 1, hero.QueryInt("level"), isNpc[s]);
                    heroes[s].ShowName(true);
                    heroes[s].Enter(null);
                    hps[s].SetData(hero.QueryInt("hp"), hero.QueryInt("totalhp"));
                    // When both sides bring a new fighter, the wait is the right side's EnterTime,
                    // because it is set last.
                    wait = heroes[s].EnterTime;
                }
            }
            // Counts down by each frame's deltaTime, so an EnterTime of 0.5 lasts about 30 frames
            // at 60 fps; skip ends it at once.
            for (; wait > 0f && !skip; wait -= Time.deltaTime) yield return null;
            foreach (Dbase round in fight.QueryDbaseList("rounds"))
            {
                if (id != playId) yield break;
                roundTxt.text = string.Format("第{0}回合", round.QueryInt("index") + 1);
                // Buffs tick once at the end of each round, so the later rounds count one down.
                if (round.QueryInt("index") > 0)
                {
                    foreach (Dictionary<int, BuffCtrl> side in buffs)
                    {
                        foreach (BuffCtrl b in side.Values) b.OnSwitchRound();
                    }
                }
                foreach (Dbase step in round.QueryDbaseList("steps"))
                {
                    if (id != playId) yield break;
                    // A step that returns 0 (energy and buff changes, unknown types) does not
                    // yield, so it and the next step show in the same frame.
                    for (float t = PlayStep(step); t > 0f && !skip; t -= Time.deltaTime) yield return null;
                }
            }
        }
        if (id != playId) yield break;
        resultTxt.text = report.QueryInt("result") == 1 ? "胜利" : "失败";
        skipBtn.SetActive(false);
        closeBtn.SetActive(true);
    }

    /// <summary>
    /// Shows one step and gives the seconds its animation takes.
    /// </summary>
    private float PlayStep(Dbase step)
    {
        // Only camp 1 maps to the left side; any other camp, 0 or 2 alike, plays on the right.
        int s = step.QueryInt("camp") == 1 ? 0 : 1;
        HeroCtrl hero = heroes[s];
        switch (step.QueryString("type"))
        {
            case "skill":
                SkillInfo sInfo = ConfigMgr.Instance.GetSkillInfo(step.QueryInt("skill"));
                infoTxt.text = string.Format("{0}施展【{1}】", s == 0 ? "左方" : "右方", sInfo != null ? sInfo.name : string.Empty);
                hero.DoAttack(null);
                return hero.AttackTime;
            case "attack":
                infoTxt.text = string.Format("{0}普通攻击", s == 0 ? "左方" : "右方");
                hero.DoAttack(null);
                return hero.AttackTime;
            case "hurt":
                hero.GetHurt(step.QueryInt("dmg"), null);
                // The report gives the hp after the hit, so the bar moves by the difference: CurHP
                // 120 and hp 80 pass -40. SetDie follows when ChangeHp returns true.
                if (hps[s].ChangeHp(step.QueryInt("hp") - hps[s].CurHP))
                {
                    hero.SetDie();
                }
                return hero.InhurtTime;
            case "heal":
                hero.GetHeal(step.QueryInt("heal"), null);
                hps[s].ChangeHp(step.QueryInt("hp") - hps[s].CurHP);
                return hero.HealTime;
            case "energy":
                ShowEnergy(s, step.QueryInt("energy"));
                break;
            case "addBuff":
                AddBuff(s, step.QueryInt("buff"), step.QueryInt("multiple"), step.QueryInt("round"));
                break;
            case "removeBuff":
                BuffCtrl b;
                if (buffs[s].TryGetValue(step.QueryInt("buff"), out b))
                {
                    buffs[s].Remove(step.QueryInt("buff"));
                    Destroy(b.gameObject);
                }
                break;
        }
        return 0f;
    }

    private void ShowEnergy(int s, int energy)
    {
        // Energy as a fraction of the cap: 30 of 100 gives 0.3. A cap of 0 or less shows as empty
        // instead of dividing by zero.
        energies[s].SetData(energyCost[s] > 0 ? (float)energy / energyCost[s] : 0f);
    }

    private void ShowBuffs(int s, List<Dbase> lst)
    {
        // The child rows and the dictionary are both cleared, so no entry is left pointing at a
        // cleared row; the fight's list then rebuilds them.
        GameObjectUtil.ClearChildren(buffLsts[s]);
        buffs[s].Clear();
        foreach (Dbase b in lst)
        {
            AddBuff(s, b.QueryInt("buff"), b.QueryInt("multiple"), b.QueryInt("round"));
        }
    }

    /// <summary>
    /// A buff already shown on that side is updated in place.
    /// </summary>
    private void AddBuff(int s, int buffId, int multiple, int round)
    {
        BuffCtrl b;
        // The dictionary keeps at most one BuffCtrl per buff id on each side; a repeated id only
        // gets SetData again with the new multiple and round.
        if (!buffs[s].TryGetValue(buffId, out b))
        {
            b = GameObjectUtil.CreateItem(buffPrefab, buffLsts[s]).GetComponent<BuffCtrl>();
            buffs[s][buffId] = b;
        }
        b.SetData(buffId, multiple, round);
    }
}
