/*
 * Deals one hit per cast and makes every third cast on the same instance stronger, using a
 * grade-based ratio. SetParams runs first on each cast, so the ratio always reflects the current
 * info.grade. The chosen damage then goes to SkillDamage, which may be dodged unless
 * info.ignore_dodge is set.
 */
using Game.Config;

namespace DraroTia.Battle
{
    public class SkillGp35 : BattleSkill {
        private int count;
        private int ratio;
        
        public SkillGp35(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            // The counter persists between casts. Casts 3, 6, 9… take the else branch; for
            // example, grade 4 passes 275. That branch also passes -1 and 1 as the first and last
            // arguments, where ordinary casts pass 0 and -1.
            count++;
            int dmg = 0;
            if (count % 3 > 0) {
                dmg = DamageCalc(me, enemy, 0, 100, -1);
            } else {
                dmg = DamageCalc(me, enemy, -1, ratio, 1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }
        
        private void SetParams() {
            // Grades 1–10 step by 25, from 200 to 425. An unmatched grade keeps the previous
            // ratio, which is 0 on the first call.
            switch (info.grade) {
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
}
