/*
 * Runs a battle between a left and a right lineup of heroes and records each step in a
 * BattleReport, which must be assigned before RunBattle because that method uses it first.
 * RunBattle sets the first living hero of each side against each other in a series of duels. Each
 * duel (HeroFight) runs rounds until one hero dies or 30 rounds pass, and each round (RunRound)
 * lets both heroes act once and then ticks buffs. A surviving hero carries into the next duel with
 * its buffs cleared, while a replacement takes the fallen hero's energy and goes through
 * buffmgr.Inherit. The IBattle methods at the end are the calls that skills make back into the
 * battle to deal damage, heal, change energy and manage buffs, and each one writes what it changed
 * to the report.
 */
using System.Collections.Generic;
using System;
using Game.Config;

namespace DraroTia.Battle
{
    /// <summary>
    /// 战斗系统
    /// </summary>
    public class Battle : IBattle
    {

        /// <summary>
        /// List order is the order heroes enter duels, because GetAliveHero takes the first living
        /// entry.
        /// </summary>
        public List<BattleHeroData> lstLeftHero;
        public List<BattleHeroData> lstRightHero;
        public int l_isNpc;
        public int r_isNpc = 1;//预留保证右边为NPC

        public BattleReport report;

        public BuffMgr buffmgr;

        public Battle()
        {
            buffmgr = new BuffMgr();
            lstLeftHero = new List<BattleHeroData>();
            lstRightHero = new List<BattleHeroData>();
        }

        public void Destroy()
        {
            lstLeftHero.Clear();
            lstLeftHero = null;
            lstRightHero.Clear();
            lstRightHero = null;
        }

        /// <summary>
        /// 进行一次战斗
        /// return应该只用来区分是否有错误，结果在报告中
        /// </summary>
        /// <returns></returns>
        public bool RunBattle()
        {
            //设置左右两边的英雄，以及是否是NPC，报告需要
            report.SetHeroData(lstLeftHero, 1, l_isNpc);
            report.SetHeroData(lstRightHero, 2, r_isNpc);

            // A null or empty right side is a left win (1) and an empty left side a right win (2);
            // right is checked first, so with both empty the left wins.
            if (lstRightHero == null || lstRightHero.Count == 0)
            {
                report.SetBattleResult(1);
                return true;
            }

            if (lstLeftHero == null || lstLeftHero.Count == 0)
            {
                report.SetBattleResult(2);
                return true;
            }

            BattleHeroData pre_left_hero = null;
            BattleHeroData pre_right_hero = null;

            //先从左边开始战斗
            int firstFightCamp = 1;
            // Counts duels, where one pass of the loop below is one duel between the current front
            // heroes.
            int cur_fight = 0;

            // CheckWinner returns 0 only while both sides still have a living hero, so
            // GetAliveHero never returns null inside this loop.
            while (CheckWinner(lstLeftHero, lstRightHero) == 0)
            {
                report.NewFight(cur_fight);

                pre_left_hero = InitHeroBeforeFight(pre_left_hero, GetAliveHero(lstLeftHero));
                pre_right_hero = InitHeroBeforeFight(pre_right_hero, GetAliveHero(lstRightHero));

                //输出战斗开始阵容
                report.SetFightHero(pre_left_hero, 1, buffmgr.GetBuffByType(pre_left_hero, 0));
                report.SetFightHero(pre_right_hero, 2, buffmgr.GetBuffByType(pre_right_hero, 0));

                // HeroFight returns the winning camp, and flipping it below makes the side that
                // just lost a hero act first. Example: left wins duel 0, HeroFight returns 1, so
                // camp 2 opens duel 1 with its new hero.
                firstFightCamp = HeroFight(pre_left_hero, pre_right_hero, firstFightCamp);

                report.FightResult(firstFightCamp);
                firstFightCamp = (firstFightCamp == 1) ? 2 : 1;
                cur_fight++;
            }

            report.SetFightCount(cur_fight);
            report.SetBattleResult(CheckWinner(lstLeftHero, lstRightHero));
            return true;
        }

        //到下一次战斗，初始化英雄数据
        private BattleHeroData InitHeroBeforeFight(BattleHeroData preHero, BattleHeroData nextHero)
        {
            // In the first duel there is no previous hero, so nothing is carried over.
            if (preHero == null)
            {
                return nextHero;
            }

            // A different hero means the previous one died and this is its replacement; the same
            // hero means it survived the last duel.
            if (preHero != nextHero)
            {
                //英雄不一样了
                //buff清空 怒气继承
                buffmgr.Inherit(preHero, nextHero);
                nextHero.energy = preHero.energy;
            }
            else
            {
                // A surviving hero loses all of its buffs between duels.
                ClearBuff(nextHero);
            }

            return nextHero;
        }

        //英雄进行战斗
        private int HeroFight(BattleHeroData LeftHero, BattleHeroData RightHero, int FirstActCamp)
        {
            int curRound = 0;
            BattleHeroData firstActHero = (FirstActCamp == 1) ? LeftHero : RightHero;
            BattleHeroData secondActHero = (FirstActCamp == 1) ? RightHero : LeftHero;

            // Set when the round cap ends the duel with both heroes alive; rounds count from 0, so
            // rounds 0 through 29 are played.
            bool force = false;
            //一旦有一个死亡，立即结束
            while (LeftHero.alive && RightHero.alive)
            {
                //超出回合数则强制结束
                if (curRound >= 30)
                {
                    force = true;
                    break;
                }
                report.NewRound(curRound);

                RunRound(firstActHero, secondActHero);

                curRound++;
            }

            report.SetRoundCount(curRound);

            // A forced end kills one hero with Int32.MaxValue damage, which BattleHeroData.Hurt
            // clamps to 0 hp. With a player hero on the left and an NPC on the right, the left
            // hero falls; with no NPC on either side, whoever acted second in this duel falls.
            if (force)
            {
                //1，敌方不是NPC，非第一个行动NPC倒地
                //2，敌方不是NPC，第一个行动NPC倒地
                //3，敌方为NPC，NPC倒地
                if (LeftHero.isNpc)
                {
                    RightHero.Hurt(Int32.MaxValue);
                }
                else if (RightHero.isNpc)
                {
                    LeftHero.Hurt(Int32.MaxValue);
                }
                else
                {
                    secondActHero.Hurt(Int32.MaxValue);
                }
            }

            return (LeftHero.alive ? 1 : 2);
        }

        //回合
        private void RunRound(BattleHeroData firstHero, BattleHeroData secondHero)
        {
            // Each action is guarded because the first action can kill either hero; the splitters
            // are added either way, so every round has the same three sections in the report.
            if (firstHero.alive && secondHero.alive)
            {
                HeroAction(firstHero, secondHero);
            }
            report.AddSpliter();

            if (firstHero.alive && secondHero.alive)
            {
                HeroAction(secondHero, firstHero);
            }
            report.AddSpliter();

            DealBuff();
            report.AddSpliter();
        }

        //buff宿主生效相关
        private void DealBuff()
        {
            // For each buff in the list that UpdataAllBuff(1) returns, a removal is reported for
            // its owner; RemoveBuff only writes to the report.
            List<Buff> lst = buffmgr.UpdataAllBuff(1);
            for (int i = 0; i < lst.Count; i++)
            {
                RemoveBuff(lst[i].owner, lst[i].info.id);
            }
        }

        //英雄动作，可以是普攻，也可以是技能
        private void HeroAction(BattleHeroData me, BattleHeroData enemy)
        {
            // A skill chain starts only when energy has reached skillcost_1; skill 2 and then
            // skill 3 may follow it.
            if (me.canskill)
            {
                //报告，放技能，消耗能量值
                report.Skill(me.camp, me.skillid_1, me.id, 1, me, enemy);
                // Only skill 1's cost is deducted; skills 2 and 3 chain without any energy cost.
                LoseEnergy(me, me.skillcost_1, 1);

                me.skill1.Fire(me, enemy, this);
                // A kill on either side, including the caster dying, stops the chain.
                if (!me.alive || !enemy.alive)
                {
                    return;
                }

                // Canskill2 and Canskill3 draw a new random roll each time they are read.
                if (me.Canskill2)
                {
                    report.AddSpliter();
                    report.Skill(me.camp, me.skillid_2, me.id, 2, me, enemy);

                    me.skill2.Fire(me, enemy, this);
                    if (!me.alive || !enemy.alive)
                    {
                        return;
                    }

                    if (me.Canskill3)
                    {
                        report.AddSpliter();
                        report.Skill(me.camp, me.skillid_3, me.id, 3, me, enemy);
                        me.skill3.Fire(me, enemy, this);
                    }
                }
            }
            else //普通攻击 
            {
                report.Attack(me.camp, me.id, me, enemy);

                // Damage is computed before the evade and counter checks, so it is computed even
                // when the hit does not land.
                int dmg = BattleCalc.ADamageCalc(me, enemy, this);
                //有些情况会闪避，反击等
                if (!IsMiss(enemy) && !IsAgainst(enemy))
                {
                    Hurt(enemy, 1, 0, dmg);

                    //为自己加能量，为敌方加能量
                    EarnEnergy(me, 100, 1);
                    EarnEnergy(enemy, 25, 1);
                }
            }
        }

        /// <summary>
        /// Returns 1 if every right hero is dead, 2 if every left hero is dead, and 0 otherwise;
        /// right is checked first, and a side with no heroes counts as dead.
        /// </summary>
        private int CheckWinner(List<BattleHeroData> LstLeftHero, List<BattleHeroData> LstRightHero)
        {
            bool allDead = true;
            for (int i = 0; i < LstRightHero.Count; i++)
            {
                if (LstRightHero[i].alive)
                {
                    allDead = false;
                    break;
                }
            }

            if (allDead)
            {
                return 1;
            }

            allDead = true;
            for (int i = 0; i < LstLeftHero.Count; i++)
            {
                if (LstLeftHero[i].alive)
                {
                    allDead = false;
                    break;
                }
            }

            if (allDead)
            {
                return 2;
            }

            return 0;
        }

        private BattleHeroData GetAliveHero(List<BattleHeroData> lst)
        {
            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i].alive)
                {
                    return lst[i];
                }
            }

            return null;
        }

        private bool IsAgainst(BattleHeroData acceptor)
        {
            return false;
        }

        private bool IsMiss(BattleHeroData acceptor)
        {
            return false;
        }

        #region IBattle接口实现

        /// <summary>
        /// Skill damage skips null or dead targets, runs the evade check only when CanMiss is set,
        /// and reports the hit with source 2, where normal attacks use 1.
        /// </summary>
        public void SkillDamage(BattleHeroData hero, int dmgtype, int dmg, bool CanMiss)
        {
            if (hero == null || !hero.alive)
            {
                return;
            }

            if (CanMiss && IsMiss(hero))
            {
                return;
            }

            if (!IsAgainst(hero))
            {
                Hurt(hero, 2, dmgtype, dmg);
            }
        }

        /// <summary>
        /// The report receives the requested dmg, not the hp actually removed, since
        /// BattleHeroData.Hurt clamps hp at 0.
        /// </summary>
        public void Hurt(BattleHeroData hero, int src, int dmgtype, int dmg)
        {
            if (!hero.alive)
            {
                return;
            }

            hero.Hurt(dmg);
            report.Hurt(hero.camp, src, dmgtype, dmg);
        }

        /// <summary>
        /// An id missing from the config throws; when buffmgr.AddBuff returns null, nothing is
        /// reported.
        /// </summary>
        public void AddBuff(BattleHeroData hero, int buffID)
        {
            BuffInfo buff = ConfigMgr.Instance.GetBuffInfo(buffID);
            if (buff == null)
            {
                throw new Exception(string.Format("找不到BuffID={0}", buffID));
            }

            Buff res = buffmgr.AddBuff(buffID, null, hero);
            if (res != null)
            {
                report.AddBuff(hero.camp, buffID, res.multiple, res.round);
            }
        }

        /// <summary>
        /// Only writes the removal to the report; buffmgr is not called here.
        /// </summary>
        public void RemoveBuff(BattleHeroData hero, int buffID, bool playonly = true)
        {
            report.RemoveBuff(hero.camp, buffID);
        }

        public void ClearBuff(BattleHeroData hero)
        {
            buffmgr.RemoveBuff(hero);
        }

        /// <summary>
        /// The report receives the requested heal amount even when hp is capped at totalhp.
        /// </summary>
        public void Heal(BattleHeroData hero, int heal, int src)
        {
            if (!hero.alive)
            {
                return;
            }

            hero.Heal(heal);
            report.Heal(hero.camp, heal, src);
        }

        /// <summary>
        /// Reports whenever the hero has skill 1, even if energy was already 0, and the reported
        /// val is the requested amount.
        /// </summary>
        public void LoseEnergy(BattleHeroData hero, int val, int auto = 0)
        {
            if (!hero.alive)
            {
                return;
            }

            if (hero.LoseEnergy(val))
            {
                report.EnergyChanged(hero.camp, hero.energy, val, auto);
            }
        }

        /// <summary>
        /// AddEnergy returns false when the hero has no skill 1 or is already at skillcost_1, so a
        /// full gauge produces no report.
        /// </summary>
        public void EarnEnergy(BattleHeroData hero, int val, int auto = 0)
        {
            if (!hero.alive)
            {
                return;
            }

            if (hero.AddEnergy(val))
            {
                report.EnergyChanged(hero.camp, hero.energy, val, auto);
            }
        }

        public bool HasBuff(BattleHeroData hero, int bufftypeid)
        {
            List<Buff> lst = buffmgr.GetBuffByType(hero, bufftypeid);
            return (lst != null && lst.Count > 0);
        }

        //获取当前Buff等级
        public int GetBuffTimes(BattleHeroData hero, int bufftypeid)
        {
            List<Buff> lst = buffmgr.GetBuffByType(hero, bufftypeid);
            if (lst != null && lst.Count > 0)
            {
                return lst[0].multiple;
            }

            return 0;
        }

        public DeltaData GetAttribAdjust(BattleHeroData hero, string key)
        {
            return buffmgr.GetBuffAttribts(hero, key);
        }

        public List<Buff> GetBuffList(BattleHeroData hero)
        {
            return buffmgr.GetOwnerAllBuffs(hero);
        }

        #endregion
    }
}
