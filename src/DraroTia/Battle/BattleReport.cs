using System.Collections.Generic;
using Swift.Lib;

namespace DraroTia.Battle
{
    /// <summary>
    /// Records what Battle reports, in order, as one Dbase for playback:
    /// { left, right: [hero], leftNpc, rightNpc, result, fightCount, fights: [fight] }
    /// fight { index, left, right: hero with buffs [{buff, multiple, round}], rounds: [round], roundCount, win }
    /// round { index, steps: [step] }; a step has type, camp (the actor's or the affected hero's),
    /// action (its action within the round, counted at each spliter) and by type:
    /// skill {hero, skill, slot}, attack {hero}, hurt {src, dmgtype, dmg, hp}, heal {heal, src, hp},
    /// energy {energy, delta, auto}, addBuff {buff, multiple, round}, removeBuff {buff}.
    /// hero { id, index, level, hp, totalhp, energy, cost }. hp is the hero's hp after the step.
    /// </summary>
    public class BattleReport
    {
        private Dbase data = new Dbase();
        private List<Dbase> fights = new List<Dbase>();
        private Dbase fight;
        private List<Dbase> rounds;
        private List<Dbase> steps;
        private int action;
        private bool actionOpen;
        private BattleHeroData[] fighters = new BattleHeroData[3];

        public BattleReport()
        {
            data["fights"] = fights;
        }

        public Dbase GetData()
        {
            return data;
        }

        public void SetHeroData(List<BattleHeroData> heroes, int camp, int isNpc)
        {
            List<Dbase> lst = new List<Dbase>();
            if (heroes != null)
            {
                heroes.ForEach(h => lst.Add(HeroDb(h)));
            }
            data[Side(camp)] = lst;
            data[Side(camp) + "Npc"] = isNpc;
        }

        public void SetBattleResult(int result)
        {
            data["result"] = result;
        }

        public void SetFightCount(int count)
        {
            data["fightCount"] = count;
        }

        public void NewFight(int index)
        {
            fight = new Dbase();
            rounds = new List<Dbase>();
            fight["index"] = index;
            fight["rounds"] = rounds;
            fights.Add(fight);
        }

        public void SetFightHero(BattleHeroData hero, int camp, List<Buff> buffs)
        {
            fighters[camp] = hero;
            Dbase db = HeroDb(hero);
            List<Dbase> lst = new List<Dbase>();
            if (buffs != null)
            {
                buffs.ForEach(b => lst.Add(Make("buff", b.info.id, "multiple", b.multiple, "round", b.round)));
            }
            db["buffs"] = lst;
            fight[Side(camp)] = db;
        }

        public void FightResult(int winCamp)
        {
            fight["win"] = winCamp;
        }

        public void NewRound(int index)
        {
            steps = new List<Dbase>();
            rounds.Add(Make("index", index, "steps", steps));
            action = 0;
            actionOpen = false;
        }

        public void SetRoundCount(int count)
        {
            fight["roundCount"] = count;
        }

        /// <summary>
        /// Ends the current action; spliters with no step since the last one count nothing.
        /// </summary>
        public void AddSpliter()
        {
            if (actionOpen)
            {
                action++;
                actionOpen = false;
            }
        }

        public void Skill(int camp, int skillid, int heroid, int skillIndex, BattleHeroData me, BattleHeroData enemy)
        {
            Step("skill", camp, "hero", heroid, "skill", skillid, "slot", skillIndex);
        }

        public void Attack(int camp, int heroid, BattleHeroData me, BattleHeroData enemy)
        {
            Step("attack", camp, "hero", heroid);
        }

        public void Hurt(int camp, int src, int dmgtype, int dmg)
        {
            Step("hurt", camp, "src", src, "dmgtype", dmgtype, "dmg", dmg, "hp", fighters[camp].hp);
        }

        public void Heal(int camp, int heal, int src)
        {
            Step("heal", camp, "heal", heal, "src", src, "hp", fighters[camp].hp);
        }

        public void EnergyChanged(int camp, int energy, int delta, int auto)
        {
            Step("energy", camp, "energy", energy, "delta", delta, "auto", auto);
        }

        public void AddBuff(int camp, int buffID, int multiple, int round)
        {
            Step("addBuff", camp, "buff", buffID, "multiple", multiple, "round", round);
        }

        public void RemoveBuff(int camp, int buffID)
        {
            Step("removeBuff", camp, "buff", buffID);
        }

        private void Step(string type, int camp, params object[] kv)
        {
            steps.Add(Fill(Make("type", type, "camp", camp, "action", action), kv));
            actionOpen = true;
        }

        private static Dbase HeroDb(BattleHeroData h)
        {
            return Make("id", h.id, "index", h.index, "level", h.level, "hp", h.hp, "totalhp", h.totalhp,
                "energy", h.energy, "cost", h.skillcost_1);
        }

        private static Dbase Make(params object[] kv)
        {
            return Fill(new Dbase(), kv);
        }

        private static Dbase Fill(Dbase db, object[] kv)
        {
            for (int i = 0; i < kv.Length; i += 2)
            {
                db[(string)kv[i]] = kv[i + 1];
            }
            return db;
        }

        private static string Side(int camp)
        {
            return camp == 1 ? "left" : "right";
        }
    }
}
