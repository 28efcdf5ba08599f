using System.Collections.Generic;
using System.Xml.Serialization;

namespace Game.Config
{
    /// <summary>
    /// Config row for a stage: type 1 main line, 2 tower. Main stages are cleared in id order, and
    /// so are tower stages.
    /// </summary>
    public class StageInfo
    {
        public int id { get; set; }
        public int type { get; set; }
        public string name { get; set; }
        public string process_desc { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// NPC ids separated by ','.
        /// </summary>
        public string npcs { get; set; }
        /// <summary>
        /// Rewards for a win, as "type,num,para" entries separated by ';'.
        /// </summary>
        public string bonus { get; set; }
        /// <summary>
        /// Idle yields per cycle, as "type,amount" entries separated by ';'.
        /// </summary>
        public string product { get; set; }

        [XmlIgnore]
        public List<int> Npcs
        {
            get { return npcList ?? (npcList = ConfigHelper.SplitToIntList(npcs, ',')); }
        }
        List<int> npcList;

        /// <summary>
        /// bonus by reward type; each entry is {num, para}.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, List<int[]>> bonusDic
        {
            get { return bonusMap ?? (bonusMap = ConfigHelper.ParseBonus(bonus)); }
        }
        Dictionary<int, List<int[]>> bonusMap;

        [XmlIgnore]
        public Dictionary<int, float> ProductDic
        {
            get { return productMap ?? (productMap = ConfigHelper.ParseProduct(product)); }
        }
        Dictionary<int, float> productMap;
    }

    /// <summary>
    /// Config row for a sign-in day (1-7) and its reward.
    /// </summary>
    public class SignInfo
    {
        public int day { get; set; }
        /// <summary>
        /// "type,num,para" entries separated by ';'.
        /// </summary>
        public string bonus { get; set; }

        [XmlIgnore]
        public Dictionary<int, List<int[]>> bonusDic
        {
            get { return bonusMap ?? (bonusMap = ConfigHelper.ParseBonus(bonus)); }
        }
        Dictionary<int, List<int[]>> bonusMap;
    }

    /// <summary>
    /// Config row for a task; the id is its position in PlayerProfile.TaskList.
    /// </summary>
    public class TaskInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// "type,num,para" entries separated by ';'.
        /// </summary>
        public string bonus { get; set; }

        [XmlIgnore]
        public Dictionary<int, List<int[]>> bonusDic
        {
            get { return bonusMap ?? (bonusMap = ConfigHelper.ParseBonus(bonus)); }
        }
        Dictionary<int, List<int[]>> bonusMap;
    }

    /// <summary>
    /// Config row for one GlobalConst field, by field name.
    /// </summary>
    public class ConstInfo
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
