/*
 * Deals a single hit that, with a grade-based chance, uses a fixed stronger ratio of 150. The
 * grade only moves the chance; the boosted ratio never changes. SetParams refreshes the threshold
 * before each roll, and the damage goes to SkillDamage, honouring info.ignore_dodge.
 */
using Game.Config;

namespace DraroTia.Battle
{
    public class SkillGp5 : BattleSkill {
        private int ratio;
        
        public SkillGp5(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            int dmg = 0;
            // ratio is the roll threshold here. For example, at grade 6 a roll of 95 or less takes
            // 150, and a higher roll takes 100.
            if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= ratio) {
                dmg = DamageCalc(me, enemy, -1, 150, -1);
            } else {
                dmg = DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }
        
        private void SetParams() {
            // Thresholds climb in pairs: 80, 85, 85, 90, 90, 95, 95, 99, 99, 100. An unmatched
            // grade leaves the last value in place, which is 0 if no grade has matched yet.
            switch (info.grade) {
                case 1:
                    ratio = 80;
                    break;
                case 2:
                    ratio = 85;
                    break;
                case 3:
                    ratio = 85;
                    break;
                case 4:
                    ratio = 90;
                    break;
                case 5:
                    ratio = 90;
                    break;
                case 6:
                    ratio = 95;
                    break;
                case 7:
                    ratio = 95;
                    break;
                case 8:
                    ratio = 99;
                    break;
                case 9:
                    ratio = 99;
                    break;
                case 10:
                    ratio = 100;
                    break;
            }
        }
    }
}
