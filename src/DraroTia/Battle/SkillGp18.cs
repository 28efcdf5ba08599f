/*
 * Steals a grade-scaled percentage of the enemy's energy when the enemy's skillcost_1 is 500 or
 * more, then deals one standard skill hit. The same amount is taken from the enemy and given to
 * the caster. The drain happens before the damage call, and SetParams has to run first so that
 * ratio matches info.grade.
 */
using Swift;
using System;

namespace DraroTia.Battle
{
    //精神毁灭
    public class SkillGp18 : BattleSkill
    {
        /// <summary>
        /// Energy steal percentage. A grade outside 1 to 10 keeps the previous cast's value, or 0
        /// before any cast.
        /// </summary>
        private int ratio;

        public SkillGp18(int sid):base(sid)
        {

        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            // Targets with skillcost_1 below 500 take only the damage.
            if (enemy.skillcost_1 >= 500)
            {
                // For example, energy 800 at grade 6 (12) gives 96, and that amount is both lost
                // and earned.
                int mp_loss = (int)Math.Round(enemy.energy * ratio / 100f);
                Ibat.LoseEnergy(enemy, mp_loss, 0);
                Ibat.EarnEnergy(me, mp_loss, 0);
            }
            int dmg = DamageCalc(me, enemy, -1, 100, -1);
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }

        private void SetParams()
        {
            switch (info.grade)
            {
                case 1:
                    ratio = 9;
                    break;
                case 2:
                    ratio = 10;
                    break;
                case 3:
                    ratio = 10;
                    break;
                case 4:
                    ratio = 11;
                    break;
                case 5:
                    ratio = 11;
                    break;
                case 6:
                    ratio = 12;
                    break;
                case 7:
                    ratio = 12;
                    break;
                case 8:
                    ratio = 14;
                    break;
                case 9:
                    ratio = 14;
                    break;
                case 10:
                    ratio = 15;
                    break;
            }
        }
    }
}
