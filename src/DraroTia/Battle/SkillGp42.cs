/*
 * Deals a multi-hit attack folded into one damage value: times − 1 equal ordinary hits plus a
 * final hit. The hit count and final-hit ratio come from the grade table refreshed on each cast.
 * The sum goes to SkillDamage with the last flag fixed to false, so info.ignore_dodge is not read.
 */
using Game.Config;

namespace DraroTia.Battle
{
    public class SkillGp42 : BattleSkill {
        // 招式参数
        private int times;
        private int lastaddition;
        
        public SkillGp42(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            int dmg = 0;
            // The ordinary hit is computed once and reused for all times − 1 hits. For example, at
            // grade 1 the cast counts nine copies of it.
            int hitDmg = DamageCalc(me, enemy, 0, 100, -1);
            dmg = hitDmg * (times-1);
            // Unlike the similar multi-hit skill, lastaddition is passed directly rather than
            // added to 100. At grade 1 the final hit therefore uses 110, only slightly above an
            // ordinary hit.
            hitDmg = DamageCalc(me, enemy, -1, lastaddition, -1);
            dmg += hitDmg;
            Ibat.SkillDamage(enemy, info.damage_type, dmg, false);
        }
        
        private void SetParams() {
            // Hit counts range from 10 to 18 and final ratios from 110 to 155 in steps of 5.
            // Grades 3/4 and 9/10 share a hit count.
            switch (info.grade) {
                case 1:
                    times = 10;
                    lastaddition = 110;
                    break;
                case 2:
                    times = 10;
                    lastaddition = 115;
                    break;
                case 3:
                    times = 12;
                    lastaddition = 120;
                    break;
                case 4:
                    times = 12;
                    lastaddition = 125;
                    break;
                case 5:
                    times = 13;
                    lastaddition = 130;
                    break;
                case 6:
                    times = 14;
                    lastaddition = 135;
                    break;
                case 7:
                    times = 15;
                    lastaddition = 140;
                    break;
                case 8:
                    times = 16;
                    lastaddition = 145;
                    break;
                case 9:
                    times = 18;
                    lastaddition = 150;
                    break;
                case 10:
                    times = 18;
                    lastaddition = 155;
                    break;
            }
        }
    }
}
