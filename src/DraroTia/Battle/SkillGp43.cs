/*
 * Deals a single hit that, with a grade-based chance, uses a stronger ratio. ratio holds the roll
 * threshold and times holds the damage ratio passed on success. SetParams refreshes both fields on
 * every cast before the roll. The result is applied through SkillDamage, honouring
 * info.ignore_dodge.
 */
using Game.Config;

namespace DraroTia.Battle
{
    public class SkillGp43 : BattleSkill {
        private int ratio;
        private int times;
        public SkillGp43(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            int dmg = 0;
            // ratio is compared with the roll as a threshold, not passed to DamageCalc. For
            // example, at grade 4 a roll of 80 or less uses 225, and a higher roll uses 100.
            if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= ratio) {
                dmg = DamageCalc(me, enemy, -1, times, -1);
            } else {
                dmg = DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }
        
        private void SetParams() {
            // Both the threshold (70 → 100) and the strong ratio (150 → 325) rise with grade.
            // Grades 7 and 8 share 300 and differ only in threshold. An unmatched grade keeps both
            // earlier values.
            switch (info.grade) {
                case 1:
                    ratio = 70;
                    times = 150;
                    break;
                case 2:
                    ratio = 70;
                    times = 175;
                    break;
                case 3:
                    ratio = 70;
                    times = 200;
                    break;
                case 4:
                    ratio = 80;
                    times = 225;
                    break;
                case 5:
                    ratio = 80;
                    times = 250;
                    break;
                case 6:
                    ratio = 90;
                    times = 275;
                    break;
                case 7:
                    ratio = 90;
                    times = 300;
                    break;
                case 8:
                    ratio = 95;
                    times = 300;
                    break;
                case 9:
                    ratio = 95;
                    times = 310;
                    break;
                case 10:
                    ratio = 100;
                    times = 325;
                    break;
            }
        }
    }
}
