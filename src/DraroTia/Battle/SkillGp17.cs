/*
 * Deals one standard skill hit to the enemy, then heals the caster by a grade-scaled share of the
 * damage that hit computed. SetParams must run first in RunSkill, because the heal reads ratio and
 * SetParams sets it from info.grade.
 */
using Swift;
using System;

namespace DraroTia.Battle
{
    //自身互补数
    public class SkillGp17 : BattleSkill
    {
        /// <summary>
        /// Heal percentage of the computed damage. SetParams has no default case, so a grade
        /// outside 1 to 10 leaves the value from an earlier cast, or 0 on first use.
        /// </summary>
        private int ratio;

        public SkillGp17(int sid):base(sid)
        {

        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int dmg = DamageCalc(me, enemy, -1, 100, -1);
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
            // The heal uses the local dmg, not what SkillDamage ends up applying, so it is the
            // same whatever happens to the hit. For example, dmg 333 at grade 2 (65) gives 216.45,
            // which rounds to 216.
            int real_heal = (int)Math.Round(dmg * ratio / 100f);
            Ibat.Heal(me, real_heal, 2);
        }

        private void SetParams()
        {
            switch (info.grade)
            {
                case 1:
                    ratio = 60;
                    break;
                case 2:
                    ratio = 65;
                    break;
                case 3:
                    ratio = 70;
                    break;
                case 4:
                    ratio = 75;
                    break;
                case 5:
                    ratio = 80;
                    break;
                case 6:
                    ratio = 85;
                    break;
                case 7:
                    ratio = 90;
                    break;
                case 8:
                    ratio = 95;
                    break;
                case 9:
                    ratio = 100;
                    break;
                case 10:
                    ratio = 100;
                    break;
            }
        }
    }
}
