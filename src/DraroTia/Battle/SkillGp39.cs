/*
 * Deals a single hit that, on most casts, uses a grade-based ratio instead of the base 100. The
 * choice is made by a fresh random roll on each cast, so casts are independent of each other.
 * SetParams runs first, and the damage then goes to SkillDamage, honouring info.ignore_dodge.
 */
using Game.Config;

namespace DraroTia.Battle
{
    public class SkillGp39 : BattleSkill {
        private int ratio;
        
        public SkillGp39(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            int dmg = 0;
            // The threshold is a fixed 85, whatever the grade. A roll of 85 or less takes the
            // ratio branch, and a higher roll falls back to 100.
            if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 85) {
                dmg = DamageCalc(me, enemy, -1, ratio, -1);
            } else {
                dmg = DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }
        
        private void SetParams() {
            // Grade only changes the strong-hit ratio: 150 for grades 1–4, 175 for 5–6, 200 for
            // 7–9 and 225 for 10. Any other grade keeps the previous ratio.
            switch (info.grade) {
                case 1:
                    ratio = 150;
                    break;
                case 2:
                    ratio = 150;
                    break;
                case 3:
                    ratio = 150;
                    break;
                case 4:
                    ratio = 150;
                    break;
                case 5:
                    ratio = 175;
                    break;
                case 6:
                    ratio = 175;
                    break;
                case 7:
                    ratio = 200;
                    break;
                case 8:
                    ratio = 200;
                    break;
                case 9:
                    ratio = 200;
                    break;
                case 10:
                    ratio = 225;
                    break;
            }
        }
    }
}
