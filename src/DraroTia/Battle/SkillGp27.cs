/*
 * Follows the same deal-then-heal pattern as SkillGp17, with a lower heal table of 50 to 85
 * percent that holds at 80 for grades 7 to 9. The heal comes from the computed damage, so it does
 * not depend on what SkillDamage applies.
 */
using Swift;
using System;

namespace DraroTia.Battle
{
    //镜花水月
    public class SkillGp27 : BattleSkill
    {
        /// <summary>
        /// Heal percentage. It keeps its last value when info.grade is outside 1 to 10.
        /// </summary>
        private int ratio;

        public SkillGp27(int sid):base(sid)
        {

        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int dmg = DamageCalc(me, enemy, -1, 100, -1);
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
            // For example, dmg 101 at grade 1 (50) gives 50.5. Math.Round rounds halves to even,
            // so the result is 50.
            int real_heal = (int)Math.Round(dmg * ratio / 100f);
            Ibat.Heal(me, real_heal, 2);
        }

        private void SetParams()
        {
            switch (info.grade)
            {
                case 1:
                    ratio = 50;
                    break;
                case 2:
                    ratio = 55;
                    break;
                case 3:
                    ratio = 60;
                    break;
                case 4:
                    ratio = 65;
                    break;
                case 5:
                    ratio = 70;
                    break;
                case 6:
                    ratio = 75;
                    break;
                case 7:
                    ratio = 80;
                    break;
                case 8:
                    ratio = 80;
                    break;
                case 9:
                    ratio = 80;
                    break;
                case 10:
                    ratio = 85;
                    break;
            }
        }
    }
}
