/*
 * Deals one skill hit whose damage factor rises from 100 to 100 plus a grade-scaled bonus when the
 * enemy carries the Slow buff. ratio holds only the bonus, and SetParams sets it from info.grade
 * before the buff check.
 */
using Swift;

namespace DraroTia.Battle
{
    //魔人之力
    public class SkillGp22 : BattleSkill
    {
        /// <summary>
        /// Bonus added to the damage factor, not a chance or a heal share. Grades outside 1 to 10
        /// keep the previous value.
        /// </summary>
        private int ratio;

        public SkillGp22(int sid):base(sid)
        {

        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat)
        {
            SetParams();
            int dmg = 0;
            // HasBuff takes the buff id as an int, so the enum is cast.
            if(Ibat.HasBuff(enemy, (int)BuffType.Slow))
            {
                // For example, grade 1 gives a factor of 220 and grade 10 gives 260, against the
                // normal 100 passed in the other branch.
                dmg = DamageCalc(me, enemy, -1, 100 + ratio, -1);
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
                    ratio = 120;
                    break;
                case 2:
                    ratio = 125;
                    break;
                case 3:
                    ratio = 130;
                    break;
                case 4:
                    ratio = 135;
                    break;
                case 5:
                    ratio = 140;
                    break;
                case 6:
                    ratio = 145;
                    break;
                case 7:
                    ratio = 150;
                    break;
                case 8:
                    ratio = 153;
                    break;
                case 9:
                    ratio = 156;
                    break;
                case 10:
                    ratio = 160;
                    break;
            }
        }
    }
}
