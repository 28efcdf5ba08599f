using System.Collections.Generic;
using System.Xml.Serialization;

namespace Game.Config
{
    /// <summary>
    /// Config row for an item, equipment included (type 100, sub_type = slot 1-4).
    /// </summary>
    public class ItemInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// ItemTypeDefine code.
        /// </summary>
        public int type { get; set; }
        public int sub_type { get; set; }
        public int rank { get; set; }
        public int icon { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// 1 when the bag offers to use it.
        /// </summary>
        public int usable { get; set; }
        /// <summary>
        /// EquipPropInfo id of a piece of equipment.
        /// </summary>
        public int relation { get; set; }
        /// <summary>
        /// What using one gives, as "type,num,para" entries separated by ';'. A random hero card
        /// gives one of its entries, any other item all of them.
        /// </summary>
        public string bonus { get; set; }
        /// <summary>
        /// Minutes of the current main stage's idle yields that a time item gives.
        /// </summary>
        public int time { get; set; }

        /// <summary>
        /// bonus by reward type; each entry is {num, para}.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, List<int[]>> bonusDic
        {
            get { return bonusMap ?? (bonusMap = ConfigHelper.ParseBonus(bonus)); }
        }
        Dictionary<int, List<int[]>> bonusMap;
    }

    /// <summary>
    /// Config row for the stats a piece of equipment adds: flat values, and percents in hundredths
    /// (1250 is 12.5%).
    /// </summary>
    public class EquipPropInfo
    {
        public int id { get; set; }
        public int add_hp { get; set; }
        public int add_attack { get; set; }
        public int add_defend { get; set; }
        public int add_agi { get; set; }
        public int add_str { get; set; }
        public int add_mag { get; set; }
        public int add_hp_percent { get; set; }
        public int add_attack_percent { get; set; }
        public int add_defend_percent { get; set; }
        public int add_agi_percent { get; set; }
        public int add_str_percent { get; set; }
        public int add_mag_percent { get; set; }
    }

    /// <summary>
    /// Config row for a reward or currency type (the currency codes of CostFunc.cs).
    /// </summary>
    public class LootTypeInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
    }

    /// <summary>
    /// Config row for shop goods: a ShopType, the item sold, its price in a currency code, and the
    /// main stage that must be cleared before the goods appear.
    /// </summary>
    public class ShopInfo
    {
        public int id { get; set; }
        public int type { get; set; }
        /// <summary>
        /// Item id of the goods.
        /// </summary>
        public int goods { get; set; }
        public int num { get; set; }
        public int cost_type { get; set; }
        public int cost { get; set; }
        public int stage { get; set; }
    }
}
