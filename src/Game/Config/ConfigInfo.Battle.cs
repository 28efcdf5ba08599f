using System.Collections.Generic;
using System.Xml.Serialization;

namespace Game.Config
{
    /// <summary>
    /// Config row for one grade of a skill group; the id is the concrete skill id. In the table
    /// only the first row of a group gives the group's columns (name to label); ConfigMgr copies
    /// them to the group's other grade rows.
    /// </summary>
    public class SkillInfo
    {
        public int id { get; set; }
        public int group { get; set; }
        public int grade { get; set; }
        public string name { get; set; }
        public int rank { get; set; }
        /// <summary>
        /// SkillCategoryDefine code; 0 fits any hero type.
        /// </summary>
        public int category { get; set; }
        /// <summary>
        /// Energy cost, shown in units of 100.
        /// </summary>
        public int vitality { get; set; }
        /// <summary>
        /// Name of the battle class that runs this skill (SkillGp*).
        /// </summary>
        public string script { get; set; }
        public int damage_type { get; set; }
        public int ignore_dodge { get; set; }
        /// <summary>
        /// Buff id put on the target when the skill hits; 0 for none.
        /// </summary>
        public int buff { get; set; }
        /// <summary>
        /// Bonus ratios in tenths of a percent: 125 is 12.5%.
        /// </summary>
        public int attack_ratio { get; set; }
        public int agi_ratio { get; set; }
        public int str_ratio { get; set; }
        public int magi_ratio { get; set; }
        public string desc { get; set; }
        public string guide { get; set; }
        /// <summary>
        /// Tag ids separated by '#'.
        /// </summary>
        public string label { get; set; }
    }

    /// <summary>
    /// Config row for a battle buff; skills ask for a buff by its id (21 slow, 33 poison).
    /// </summary>
    public class BuffInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string icon { get; set; }
        /// <summary>
        /// Rounds it lasts.
        /// </summary>
        public int round { get; set; }
        /// <summary>
        /// Stat key it changes (attack, defence, agi, str, mag, skilladd), by plus and by ratio
        /// in hundredths of a percent (-3000 is -30%), per stack.
        /// </summary>
        public string prop { get; set; }
        public int plus { get; set; }
        public int ratio { get; set; }
    }

    /// <summary>
    /// Config row for an NPC's battle values.
    /// </summary>
    public class FightInfo
    {
        public int id { get; set; }
        public int hp { get; set; }
        public int attack { get; set; }
        public int defend { get; set; }
        public int agi { get; set; }
        public int str { get; set; }
        public int mag { get; set; }
        public int weapon_resistance { get; set; }
        public int surgery_resistance { get; set; }
        public int magic_resistance { get; set; }
        public int skill_1 { get; set; }
        public int skill_2 { get; set; }
        public int skill_3 { get; set; }
        /// <summary>
        /// Combo chances out of 10000.
        /// </summary>
        public int skill_2_combo { get; set; }
        public int skill_3_combo { get; set; }
    }

    /// <summary>
    /// Config row for an NPC: how it looks and which FightInfo it fights with.
    /// </summary>
    public class NpcInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public int camp { get; set; }
        public int icon { get; set; }
        public int rank { get; set; }
        /// <summary>
        /// Level shown on the portrait.
        /// </summary>
        public int grade { get; set; }
        public int fight_id { get; set; }
        /// <summary>
        /// 1 for a chief.
        /// </summary>
        public int chief { get; set; }
    }

    /// <summary>
    /// Config row for a trial: the conditions three skills must meet.
    /// </summary>
    public class TrialInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// require_rank_num skills must be of rank require_rank or higher.
        /// </summary>
        public int require_rank { get; set; }
        public int require_rank_num { get; set; }
        /// <summary>
        /// Required skill categories separated by ',', one skill for each entry.
        /// </summary>
        public string categories { get; set; }
        /// <summary>
        /// Lowest combo chances (out of 10000) of skills 1-2 and 2-3.
        /// </summary>
        public int require_probability_2 { get; set; }
        public int require_probability_3 { get; set; }

        [XmlIgnore]
        public List<int> Categories
        {
            get { return categoryList ?? (categoryList = ConfigHelper.SplitToIntList(categories, ',')); }
        }
        List<int> categoryList;
    }
}
