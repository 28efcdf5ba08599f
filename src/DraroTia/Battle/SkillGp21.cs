/*
 * Works like the energy steal in SkillGp18, but it targets enemies whose skillcost_1 is 300 or
 * less and uses much larger percentages, from 60 to 95. The drained amount moves from enemy to
 * caster before the damage hit. The hit itself is dealt whether or not the drain applied.
 */
using Swift;
using System;

namespace DraroTia.Battle
{
    //啸夺心魂
    public class SkillGp21 : BattleSkill
    {
        /// <summary>
        /// Steal percentage. A grade outside 1 to 10 keeps the value set by an earlier cast, or 0
        /// before any.
        /// </summary>
        private int ratio;

        public SkillGp21(int sid):base(sid)
        {

        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            // Enemies with skillcost_1 above 300 lose no energy.
            if (enemy.skillcost_1 <= 300)
            {
                // For example, energy 250 at grade 8 (90) gives 225, while at grades 1 to 3 the
                // same enemy loses 150.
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
                    ratio = 60;
                    break;
                case 2:
                    ratio = 60;
                    break;
                case 3:
                    ratio = 60;
                    break;
                case 4:
                    ratio = 70;
                    break;
                case 5:
                    ratio = 70;
                    break;
                case 6:
                    ratio = 75;
                    break;
                case 7:
                    ratio = 75;
                    break;
                case 8:
                    ratio = 90;
                    break;
                case 9:
                    ratio = 90;
                    break;
                case 10:
                    ratio = 95;
                    break;
            }
        }
    }
}
