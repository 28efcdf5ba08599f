/*
 * Deals one skill hit that, on a random roll, uses a heavy damage factor instead of 100. The ratio
 * from SetParams is the threshold for the roll. The heavy factor is 200, or 250 at grade 10 only.
 */
using Swift;

namespace DraroTia.Battle
{
    //三重灾害
    public class SkillGp24 : BattleSkill
    {
        /// <summary>
        /// Roll threshold, not a damage amount. A grade outside 1 to 10 keeps the last value, or 0
        /// before any cast.
        /// </summary>
        private int ratio;

        public SkillGp24(int sid):base(sid)
        {

        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            // Grades 1 to 9 share the 200 factor, so only grade 10 raises both the threshold and
            // the factor.
            int extra = info.grade == 10 ? 250 : 200;
            int dmg = 0;
            // A new number is drawn on every cast, and a roll at or below ratio takes the heavy
            // branch. Higher grades therefore hit heavy more often: grade 1 compares against 70
            // and grade 10 against 95.
            if (RandomUtil.Instance.RandomRange(1, 101) <= ratio)
            {
                dmg = DamageCalc(me, enemy, -1, extra, -1);
            }
            else
            {
                dmg = DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }

        private void SetParams()
        {
            switch (info.grade)
            {
                case 1:
                    ratio = 70;
                    break;
                case 2:
                    ratio = 75;
                    break;
                case 3:
                    ratio = 75;
                    break;
                case 4:
                    ratio = 80;
                    break;
                case 5:
                    ratio = 80;
                    break;
                case 6:
                    ratio = 85;
                    break;
                case 7:
                    ratio = 85;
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
