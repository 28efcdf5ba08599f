/*
 * Deals one hit per cast and makes every seventh cast on the same instance stronger. RunSkill
 * reloads the grade ratio through SetParams, advances the per-instance counter, and picks the
 * damage ratio from it. It then passes the result to SkillDamage with dodge controlled by
 * info.ignore_dodge.
 */
using Game.Config;

namespace DraroTia.Battle
{
    public class SkillGp33 : BattleSkill {
        private int count;
        private int ratio;
        
        public SkillGp33(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            // count lives on the instance, so the cycle runs across casts. Casts 7, 14, 21… have
            // count % 7 == 0 and use ratio; for example, grade 3 passes 250 instead of 100.
            count++;
            int dmg = 0;
            if (count % 7 > 0) {
                dmg = DamageCalc(me, enemy, -1, 100, -1);
            } else {
                dmg = DamageCalc(me, enemy, -1, ratio, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }
        
        private void SetParams() {
            // Grades 1–10 map to 150–700. Any other grade leaves ratio unchanged, and it is 0
            // before any grade matches.
            switch (info.grade) {
                case 1:
                    ratio = 150;
                    break;
                case 2:
                    ratio = 200;
                    break;
                case 3:
                    ratio = 250;
                    break;
                case 4:
                    ratio = 300;
                    break;
                case 5:
                    ratio = 350;
                    break;
                case 6:
                    ratio = 400;
                    break;
                case 7:
                    ratio = 450;
                    break;
                case 8:
                    ratio = 500;
                    break;
                case 9:
                    ratio = 600;
                    break;
                case 10:
                    ratio = 700;
                    break;
            }
        }
    }
}
