/*
 * Four battle skills, each overriding RunSkill to get a damage figure from the inherited
 * DamageCalc and apply it to a hero through IBattle.SkillDamage, using the skill's damage_type and
 * ignore_dodge settings. SkillGp37 and SkillGp45 first call SetParams, which sets an instance
 * ratio from info.grade. SkillGp38 and SkillGp45 pick the fourth DamageCalc argument from the
 * enemy's state: its energy for SkillGp38, whether it has buff 33 for SkillGp45. SkillGp41 also
 * moves energy from the enemy to the caster when the enemy's skillcost_1 is 400 or more.
 */
using System;
using Game.Config;


namespace DraroTia.Battle
{
    public class SkillGp37 : BattleSkill
    {
        /// <summary>
        /// Set by SetParams from info.grade on each cast; a grade outside 1 to 10 leaves the
        /// previous value in place, or 0 if it was never set.
        /// </summary>
        int ratio;
        public SkillGp37(int sid) : base(sid)
        {

        }
        /// <summary>
        /// 技能7 对全体造成基于自己35%当前生命值的伤害
        /// </summary>
        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            // This must run before baseDamage is computed, because that line reads ratio.
            SetParams();
            // Damage is based on the caster's current hp, not maximum hp. For example, hp 1000
            // gives selfDamage 350; at grade 3 (ratio 250) baseDamage becomes 875 before DamageCalc.
            int selfDamage = (int)System.Math.Round(me.hp * 35f / 100f);
            int baseDamage = (int)System.Math.Round((selfDamage * ratio) / 100f);
            // Unlike the other skills, which pass -1, this passes the computed baseDamage as
            // DamageCalc's third argument.
            int enemyDamage = DamageCalc(me, enemy, baseDamage, 100, -1);
            // The caster also takes selfDamage, the unscaled 35% of its hp.
            Ibat.SkillDamage(me, info.damage_type, selfDamage, info.ignore_dodge == 0);
            // The caster's damage is applied before the enemy's.
            Ibat.SkillDamage(enemy, info.damage_type, enemyDamage, info.ignore_dodge == 0);
        }

        /// <summary>
        /// 参数设置
        /// </summary>
        private void SetParams()
        {
            // Each grade adds 25, so ratio = 175 + 25 × grade: grade 1 gives 200 and grade 10
            // gives 425.
            switch (info.grade)
            {
                case 1:
                    ratio = 200;
                    break;
                case 2:
                    ratio = 225;
                    break;
                case 3:
                    ratio = 250;
                    break;
                case 4:
                    ratio = 275;
                    break;
                case 5:
                    ratio = 300;
                    break;
                case 6:
                    ratio = 325;
                    break;
                case 7:
                    ratio = 350;
                    break;
                case 8:
                    ratio = 375;
                    break;
                case 9:
                    ratio = 400;
                    break;
                case 10:
                    ratio = 425;
                    break;
            }
        }
    }

    public class SkillGp38 : BattleSkill
    {
        public SkillGp38(int sid) : base(sid)
        {

        }

        /// <summary>
        /// 技能8 对全体造成基于自己自身攻击力的伤害，若对方能量低于200，则该技能造成的伤害额外提高50%
        /// </summary>
        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            int damage = 0;
            // The comparison is strict, so an enemy with exactly 200 energy falls to the 100
            // branch.
            if (enemy.energy < 200)
            {
                damage = DamageCalc(me, enemy, -1, 150, -1);
            }
            else
            {
                damage = DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);            
        }
    }

    public class SkillGp41 : BattleSkill
    {
        public SkillGp41(int sid) : base(sid)
        {

        }

        /// <summary>
        /// 技能11  对全体造成基于自己自身攻击力的伤害，若目标为大招型，则额外偷取其10%的能量
        /// </summary>
        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            int damage1 = DamageCalc(me, enemy, -1, 100, -1);
            Ibat.SkillDamage(enemy, info.damage_type, damage1, info.ignore_dodge == 0);
            // Energy is taken only after the damage above has been applied. Math.Round rounds
            // halves to even, so 333 energy steals 33 and 25 energy steals 2.
            if (enemy.skillcost_1 >= 400)
            {
                //偷取能量
                int energy = (int)System.Math.Round(enemy.energy * 0.10f);
                // The caster gains exactly the amount the enemy loses.
                Ibat.LoseEnergy(enemy, energy, 0);
                Ibat.EarnEnergy(me, energy, 0);
            }
        }
    }

    public class SkillGp45 : BattleSkill
    {
        /// <summary>
        /// Refreshed from info.grade by SetParams on each cast; it is only read when the target has
        /// buff 33.
        /// </summary>
        int ratio;
        public SkillGp45(int sid) : base(sid)
        {

        }
        /// <summary>
        /// 技能15  对单体造成基于自己自身攻击力的伤害，若目标处于毒，则造成的伤害额外提高
        /// </summary>
        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int damage = 0;
            // With buff 33, ratio replaces 100 as DamageCalc's fourth argument, e.g. 130 at grade
            // 3.
            if (Ibat.HasBuff(enemy, 33))
            {
                damage = DamageCalc(me, enemy, -1, ratio, -1);
            }
            else
            {
                damage =  DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
        }

        /// <summary>
        /// 参数设置
        /// </summary>
        private void SetParams()
        {
            // Grades 1 to 6 step by 5 from 120 to 145, while grades 7 to 10 all give 150.
            switch (info.grade)
            {
                case 1:
                    ratio = 120;
                    break;
                case 2:
                    ratio = 125;
                    break;
                case 3:
                    ratio = 130;
                    break;
                case 4:
                    ratio = 135;
                    break;
                case 5:
                    ratio = 140;
                    break;
                case 6:
                    ratio = 145;
                    break;
                case 7:
                    ratio = 150;
                    break;
                case 8:
                    ratio = 150;
                    break;
                case 9:
                    ratio = 150;
                    break;
                case 10:
                    ratio = 150;
                    break;

            }
        }
    }
}
