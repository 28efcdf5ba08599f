/*
 * Deals a single hit whose ratio rises when the enemy carries a Slow buff. The battle interface
 * performs the buff check for each cast. SetParams runs first on each cast, so the bonus always
 * reflects the current info.grade. There is no per-instance counter, so each cast is decided on
 * its own.
 */
using Game.Config;

namespace DraroTia.Battle
{
    /// <summary>
    /// This skill adds a grade bonus only when the enemy is slowed.
    /// </summary>
    public class SkillGp36 : BattleSkill {
        private int ratio;
        
        public SkillGp36(int sid)
            : base(sid) {
            
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            SetParams();
        
            int dmg = 0;
            if (Ibat.HasBuff(enemy, (int)BuffType.Slow)) {
                // The bonus is added on top of the base 100. For example, at grade 8 a slowed
                // enemy gets 100 + 143 = 243, and any other enemy gets 100.
                dmg = DamageCalc(me, enemy, -1, 100 + ratio, -1);
            } else {
                dmg = DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }
        
        private void SetParams() {
            // The steps are uneven: 5 per grade up to grade 7, then 3, 3 and 4. A grade outside
            // 1–10 leaves ratio at its last value, which is 0 if no grade has matched yet.
            switch (info.grade) {
                case 1:
                    ratio = 110;
                    break;
                case 2:
                    ratio = 115;
                    break;
                case 3:
                    ratio = 120;
                    break;
                case 4:
                    ratio = 125;
                    break;
                case 5:
                    ratio = 130;
                    break;
                case 6:
                    ratio = 135;
                    break;
                case 7:
                    ratio = 140;
                    break;
                case 8:
                    ratio = 143;
                    break;
                case 9:
                    ratio = 146;
                    break;
                case 10:
                    ratio = 150;
                    break;
            }
        }
    }
}
