using System;
using Game.Config;

namespace DraroTia.Battle
{
    /// <summary>
    /// Battle formulas shared by basic attacks, skills and the combo odds shown in the dialogs.
    /// </summary>
    public static class BattleCalc
    {
        /// <summary>
        /// A basic attack hits with the attacker's attack.
        /// </summary>
        public static int ADamageCalc(BattleHeroData attacker, BattleHeroData defender, IBattle bat)
        {
            return Mitigate(attacker.GetAttrib(bat, "attack"), defender, bat, false);
        }

        /// <summary>
        /// Every hit takes off half the defender's defence (unless it pierces) and deals at least 1.
        /// </summary>
        public static int Mitigate(int dmg, BattleHeroData defender, IBattle bat, bool pierce)
        {
            if (!pierce)
            {
                dmg -= defender.GetAttrib(bat, "defence") / 2;
            }
            return Math.Max(dmg, 1);
        }

        /// <summary>
        /// Chance in 1/10000 that skill id2 follows skill id1; 0 when a slot is empty.
        /// </summary>
        public static int CalcSkillProb(int skillId1, int skillId2, float factor)
        {
            if (skillId1 <= 0 || skillId2 <= 0)
            {
                return 0;
            }
            return Prob(ConfigMgr.Instance.GetSkillInfo(skillId1), ConfigMgr.Instance.GetSkillInfo(skillId2), factor);
        }

        /// <summary>
        /// As CalcSkillProb, for skill groups (the group's row stands for the skill).
        /// </summary>
        public static int CalcSkillProb_Gid(int gid1, int gid2, float factor)
        {
            if (gid1 <= 0 || gid2 <= 0)
            {
                return 0;
            }
            return Prob(ConfigHelper.GetSkillGroupInfo(gid1), ConfigHelper.GetSkillGroupInfo(gid2), factor);
        }

        private static int Prob(SkillInfo a, SkillInfo b, float factor)
        {
            if (a == null || b == null || a.vitality + b.vitality <= 0)
            {
                return 0;
            }
            // The first skill's share of the two qi costs, times factor: a heavy opener chains more.
            return (int)Math.Round(10000f * a.vitality / (a.vitality + b.vitality) * factor);
        }
    }

    /// <summary>
    /// A stat change: Plus is added first, then Ratio (hundredths of a percent, as the equipment
    /// percent columns: 1250 = 12.5%) scales the sum.
    /// </summary>
    public struct DeltaData
    {
        public static readonly DeltaData Empty = new DeltaData();

        public int Plus { get; set; }
        public int Ratio { get; set; }

        public static DeltaData operator +(DeltaData a, DeltaData b)
        {
            return new DeltaData { Plus = a.Plus + b.Plus, Ratio = a.Ratio + b.Ratio };
        }

        public int ApplyToVal_Int(float val, bool round)
        {
            float v = (val + Plus) * (10000 + Ratio) / 10000f;
            return round ? (int)Math.Round(v) : (int)v;
        }
    }
}
