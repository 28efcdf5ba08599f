using System.Collections.Generic;
using System.Globalization;

namespace Game.Config
{
    /// <summary>
    /// Lookups across config rows, and the parsing of the tables' list columns.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// The row that stands for a skill group: its lowest grade. Null for an unknown group.
        /// </summary>
        public static SkillInfo GetSkillGroupInfo(int gid)
        {
            SkillInfo ret = null;
            foreach (SkillInfo o in ConfigMgr.Instance.GetSkillInfos().Values)
            {
                if (o.group == gid && (ret == null || o.grade < ret.grade))
                    ret = o;
            }
            return ret;
        }

        /// <summary>
        /// The skill id of group gid at grade level; 0 when the group has no such grade.
        /// </summary>
        public static int GetSkillID(int gid, int level)
        {
            foreach (SkillInfo o in ConfigMgr.Instance.GetSkillInfos().Values)
            {
                if (o.group == gid && o.grade == level)
                    return o.id;
            }
            return 0;
        }

        public static int GetHighestLvlInSkillGroup(int gid)
        {
            int max = 0;
            foreach (SkillInfo o in ConfigMgr.Instance.GetSkillInfos().Values)
            {
                if (o.group == gid && o.grade > max)
                    max = o.grade;
            }
            return max;
        }

        public static HeroInfo GetHeroInfo(int group, int rank)
        {
            foreach (HeroInfo o in ConfigMgr.Instance.GetHeroInfos().Values)
            {
                if (o.group == group && o.rank == rank)
                    return o;
            }
            return null;
        }

        /// <summary>
        /// The hero id of the group's next rank above rank; 0 when the group has none.
        /// </summary>
        public static int GetNextHeroRank(int group, int rank)
        {
            HeroInfo next = null;
            foreach (HeroInfo o in ConfigMgr.Instance.GetHeroInfos().Values)
            {
                if (o.group == group && o.rank > rank && (next == null || o.rank < next.rank))
                    next = o;
            }
            return next == null ? 0 : next.id;
        }

        /// <summary>
        /// The highest level cap over the ranks of the group.
        /// </summary>
        public static int GetHeroTotalMaxLevel(int group)
        {
            int max = 0;
            foreach (HeroInfo o in ConfigMgr.Instance.GetHeroInfos().Values)
            {
                RankInfo r = ConfigMgr.Instance.GetRankInfo(o.rank);
                if (o.group == group && r != null && r.grade_limit > max)
                    max = r.grade_limit;
            }
            return max;
        }

        /// <summary>
        /// The sect exp from level - 1 to level; 0 above the top grade.
        /// </summary>
        public static int GetSectExp(int level)
        {
            SectGradeInfo info;
            return ConfigMgr.Instance.GetSectGradeInfos().TryGetValue(level, out info) ? info.cost_sect_exp : 0;
        }

        /// <summary>
        /// The stage's progress name, such as "第3关"; empty for an unknown stage.
        /// </summary>
        public static string GetLevelName(int stage)
        {
            StageInfo info = ConfigMgr.Instance.GetStageInfo(stage);
            return info == null ? string.Empty : info.process_desc;
        }

        /// <summary>
        /// "3#0#5" with '#' gives {3, 0, 5}; null or empty gives an empty list. A part that is not
        /// a number throws.
        /// </summary>
        public static List<int> SplitToIntList(string str, char sep)
        {
            List<int> lst = new List<int>();
            if (string.IsNullOrEmpty(str))
                return lst;
            foreach (string s in str.Split(sep))
            {
                lst.Add(int.Parse(s.Trim(), CultureInfo.InvariantCulture));
            }
            return lst;
        }

        /// <summary>
        /// "3,500,0;22,1,1001" gives {3: [{500, 0}], 22: [{1, 1001}]}: entries "type,num,para" by
        /// type, each kept as {num, para}.
        /// </summary>
        public static Dictionary<int, List<int[]>> ParseBonus(string str)
        {
            Dictionary<int, List<int[]>> dict = new Dictionary<int, List<int[]>>();
            if (string.IsNullOrEmpty(str))
                return dict;
            foreach (string entry in str.Split(';'))
            {
                List<int> v = SplitToIntList(entry, ',');
                List<int[]> lst;
                if (!dict.TryGetValue(v[0], out lst))
                {
                    lst = new List<int[]>();
                    dict.Add(v[0], lst);
                }
                lst.Add(new int[] { v[1], v[2] });
            }
            return dict;
        }

        /// <summary>
        /// "3,10;5,1.5" gives {3: 10, 5: 1.5}: entries "type,amount".
        /// </summary>
        public static Dictionary<int, float> ParseProduct(string str)
        {
            Dictionary<int, float> dict = new Dictionary<int, float>();
            if (string.IsNullOrEmpty(str))
                return dict;
            foreach (string entry in str.Split(';'))
            {
                string[] v = entry.Split(',');
                dict[int.Parse(v[0], CultureInfo.InvariantCulture)] = float.Parse(v[1], CultureInfo.InvariantCulture);
            }
            return dict;
        }
    }
}
