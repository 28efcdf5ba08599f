/*
 * Uses the same random heavy-hit scheme as SkillGp24, with higher thresholds (80 to 100) and a
 * heavy factor that steps up at grades 7 and 8. Both extra and ratio come from info.grade, so
 * SetParams must run before the roll reads ratio.
 */
using Swift;

namespace DraroTia.Battle
{
    //一堆灾难
    public class SkillGp25 : BattleSkill
    {
        /// <summary>
        /// Roll threshold for the heavy factor. A grade outside 1 to 10 keeps the value from the
        /// previous cast, or 0 before any.
        /// </summary>
        private int ratio;

        public SkillGp25(int sid):base(sid)
        {

        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int extra;
            // Grade 7 raises the heavy-blow factor to 225, grade 8 and above to 250; lower grades
            // use 200.
            if(info.grade == 7)
            {
                extra = 225;
            }
            else if(info.grade >= 8)
            {
                extra = 250;
            }
            else
            {
                extra = 200;
            }
            int dmg = 0;
            // Grade 10 uses a threshold of 100 together with the 250 factor. Grade 9 also gets 250
            // but checks against 95, and grade 7 pairs 95 with 225.
            if (RandomUtil.Instance.RandomRange(1, 101) <= ratio)
            {
                dmg = DamageCalc(me, enemy, -1, extra, -1);
            }
            else
            {
                // A roll above ratio falls back to the standard factor of 100 at every grade.
                dmg = DamageCalc(me, enemy, -1, 100, -1);
            }
            Ibat.SkillDamage(enemy, info.damage_type, dmg, info.ignore_dodge == 0);
        }

        private void SetParams()
        {
            switch (info.grade)
            {
                case 1:
                    ratio = 80;
                    break;
                case 2:
                    ratio = 80;
                    break;
                case 3:
                    ratio = 85;
                    break;
                case 4:
                    ratio = 85;
                    break;
                case 5:
                    ratio = 90;
                    break;
                case 6:
                    ratio = 90;
                    break;
                case 7:
                    ratio = 95;
                    break;
                case 8:
                    ratio = 95;
                    break;
                case 9:
                    ratio = 95;
                    break;
                case 10:
                    ratio = 100;
                    break;
            }
        }
    }
}
