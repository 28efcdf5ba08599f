/*
 * Deals a multi-hit attack as one summed damage value: times − 1 identical ordinary hits plus one
 * boosted final hit. Both counts come from the grade table in SetParams, which is refreshed on
 * every cast. The total is applied through SkillDamage in a single call with the last flag fixed
 * to false, so info.ignore_dodge is not consulted.
 */
using Game.Config;

namespace DraroTia.Battle
{
    public class SkillGp4 : BattleSkill {
        // 招式参数
        private int times;
        private int lastaddition;
        
        public SkillGp4(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            int dmg = 0;
            // DamageCalc is called once for the ordinary hits and the value is multiplied. Every
            // non-final hit therefore contributes the same amount.
            int hitDmg = DamageCalc(me, enemy, 0, 100, -1);
            dmg = hitDmg * (times-1);
            // The final hit adds lastaddition to the base 100. For example, at grade 3 the cast
            // deals 3 ordinary hits plus one hit computed at 100 + 160 = 260.
            hitDmg = DamageCalc(me, enemy, -1, 100+lastaddition, -1);
            dmg += hitDmg;
            Ibat.SkillDamage(enemy, info.damage_type, dmg, false);
        }
        
        private void SetParams() {
            // Each grade sets both fields together. An unmatched grade keeps both previous values,
            // which are 0 before any match; times 0 would make the multiplier −1.
            switch (info.grade) {
                case 1:
                    times = 3;
                    lastaddition = 150;
                    break;
                case 2:
                    times = 3;
                    lastaddition = 155;
                    break;
                case 3:
                    times = 4;
                    lastaddition = 160;
                    break;
                case 4:
                    times = 4;
                    lastaddition = 185;
                    break;
                case 5:
                    times = 4;
                    lastaddition = 190;
                    break;
                case 6:
                    times = 4;
                    lastaddition = 195;
                    break;
                case 7:
                    times = 5;
                    lastaddition = 225;
                    break;
                case 8:
                    times = 5;
                    lastaddition = 230;
                    break;
                case 9:
                    times = 6;
                    lastaddition = 250;
                    break;
                case 10:
                    times = 6;
                    lastaddition = 280;
                    break;
            }
        }
    }
}
