using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using UnityEngine;

namespace Game.Config
{
    /// <summary>
    /// Holds the config tables. Init reads each table from the resource "Config/&lt;Name&gt;", an
    /// XML file such as &lt;ArrayOfHeroInfo&gt;&lt;HeroInfo id="101" name="..." /&gt;...: one
    /// element per row, named after the row class, with the columns as attributes. Getters give
    /// null for an unknown id.
    /// </summary>
    public class ConfigMgr
    {
        public static ConfigMgr Instance { get; set; }

        Dictionary<int, SkillInfo> skills;
        Dictionary<int, RankInfo> ranks;
        Dictionary<int, HeroInfo> heroes;
        Dictionary<int, HeroGradeInfo> heroGrades;
        Dictionary<int, FightInfo> fights;
        Dictionary<int, NpcInfo> npcs;
        Dictionary<int, ItemInfo> items;
        Dictionary<int, EquipPropInfo> equipProps;
        Dictionary<int, EquipEnhanceInfo> equipEnhances;
        SortedDictionary<int, SectGradeInfo> sectGrades;
        Dictionary<int, TrialInfo> trials;
        Dictionary<int, BuffInfo> buffs;
        Dictionary<int, StageInfo> stages;
        List<StageInfo> mainStages;
        List<StageInfo> towerStages;
        Dictionary<int, ShopInfo> shops;
        Dictionary<int, LootTypeInfo> lootTypes;
        Dictionary<int, SignInfo> signs;
        Dictionary<int, TaskInfo> tasks;
        List<LotteryCustomInfo> lotteries;

        static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

        public void Init()
        {
            skills = Index<SkillInfo>(o => o.id);
            FillSkillGroups();
            ranks = Index<RankInfo>(o => o.rank);
            heroes = Index<HeroInfo>(o => o.id);
            heroGrades = Index<HeroGradeInfo>(o => o.level);
            fights = Index<FightInfo>(o => o.id);
            npcs = Index<NpcInfo>(o => o.id);
            items = Index<ItemInfo>(o => o.id);
            equipProps = Index<EquipPropInfo>(o => o.id);
            equipEnhances = Index<EquipEnhanceInfo>(o => o.id);
            sectGrades = new SortedDictionary<int, SectGradeInfo>(Index<SectGradeInfo>(o => o.grade));
            trials = Index<TrialInfo>(o => o.id);
            buffs = Index<BuffInfo>(o => o.id);
            stages = Index<StageInfo>(o => o.id);
            shops = Index<ShopInfo>(o => o.id);
            lootTypes = Index<LootTypeInfo>(o => o.id);
            signs = Index<SignInfo>(o => o.day);
            tasks = Index<TaskInfo>(o => o.id);
            lotteries = LoadTable<LotteryCustomInfo>();

            mainStages = new List<StageInfo>();
            towerStages = new List<StageInfo>();
            foreach (StageInfo o in stages.Values)
            {
                if (o.type == 1)
                    mainStages.Add(o);
                else if (o.type == 2)
                    towerStages.Add(o);
            }
            mainStages.Sort((a, b) => a.id.CompareTo(b.id));
            towerStages.Sort((a, b) => a.id.CompareTo(b.id));
        }

        /// <summary>
        /// Reads the rows of the table named after the row class T. Also used by GlobalConst.
        /// </summary>
        public static List<T> LoadTable<T>()
        {
            string name = typeof(T).Name;
            TextAsset asset = Resources.Load<TextAsset>("Config/" + name);
            if (asset == null)
            {
                throw new Exception(string.Format("找不到配置表{0}", name));
            }
            using (StringReader reader = new StringReader(asset.text))
            {
                return (List<T>)GetSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// A serializer for List&lt;t&gt; that reads every settable column of t from an attribute,
        /// which keeps each row on one short line. Built once per type.
        /// </summary>
        static XmlSerializer GetSerializer(Type t)
        {
            lock (serializers)
            {
                XmlSerializer ser;
                if (!serializers.TryGetValue(t, out ser))
                {
                    XmlAttributeOverrides overrides = new XmlAttributeOverrides();
                    foreach (PropertyInfo p in t.GetProperties())
                    {
                        if (p.CanWrite && !p.IsDefined(typeof(XmlIgnoreAttribute), false))
                        {
                            overrides.Add(t, p.Name, new XmlAttributes { XmlAttribute = new XmlAttributeAttribute() });
                        }
                    }
                    ser = new XmlSerializer(typeof(List<>).MakeGenericType(t), overrides);
                    serializers[t] = ser;
                }
                return ser;
            }
        }

        /// <summary>
        /// The rows of T's table by key.
        /// </summary>
        static Dictionary<int, T> Index<T>(Func<T, int> key)
        {
            Dictionary<int, T> dict = new Dictionary<int, T>();
            foreach (T o in LoadTable<T>())
            {
                dict[key(o)] = o;
            }
            return dict;
        }

        static T Find<T>(Dictionary<int, T> dict, int id) where T : class
        {
            T o;
            return dict.TryGetValue(id, out o) ? o : null;
        }

        /// <summary>
        /// A grade row without a name takes the group's columns from the row of its group that has
        /// them, so the table states them once per group.
        /// </summary>
        void FillSkillGroups()
        {
            Dictionary<int, SkillInfo> heads = new Dictionary<int, SkillInfo>();
            foreach (SkillInfo o in skills.Values)
            {
                if (o.name != null)
                    heads[o.group] = o;
            }
            foreach (SkillInfo o in skills.Values)
            {
                SkillInfo h;
                if (o.name != null || !heads.TryGetValue(o.group, out h))
                    continue;
                o.name = h.name;
                o.rank = h.rank;
                o.category = h.category;
                o.vitality = h.vitality;
                o.script = h.script;
                o.damage_type = h.damage_type;
                o.ignore_dodge = h.ignore_dodge;
                o.buff = h.buff;
                o.desc = h.desc;
                o.guide = h.guide;
                o.label = h.label;
            }
        }

        public SkillInfo GetSkillInfo(int id)
        {
            return Find(skills, id);
        }

        public Dictionary<int, SkillInfo> GetSkillInfos()
        {
            return skills;
        }

        public RankInfo GetRankInfo(int rank)
        {
            return Find(ranks, rank);
        }

        public HeroInfo GetHeroInfo(int id)
        {
            return Find(heroes, id);
        }

        public Dictionary<int, HeroInfo> GetHeroInfos()
        {
            return heroes;
        }

        public HeroGradeInfo GetHeroGradeInfo(int level)
        {
            return Find(heroGrades, level);
        }

        public FightInfo GetFightInfo(int id)
        {
            return Find(fights, id);
        }

        public NpcInfo GetNpcInfo(int id)
        {
            return Find(npcs, id);
        }

        public ItemInfo GetItemInfo(int id)
        {
            return Find(items, id);
        }

        public EquipPropInfo GetEquipPropInfo(int id)
        {
            return Find(equipProps, id);
        }

        public Dictionary<int, EquipEnhanceInfo> GetEquipEnhanceInfos()
        {
            return equipEnhances;
        }

        /// <summary>
        /// Keyed and enumerated in grade order, as SectLevelCalc pays the steps.
        /// </summary>
        public SortedDictionary<int, SectGradeInfo> GetSectGradeInfos()
        {
            return sectGrades;
        }

        public TrialInfo GetTrialInfo(int id)
        {
            return Find(trials, id);
        }

        public BuffInfo GetBuffInfo(int id)
        {
            return Find(buffs, id);
        }

        public StageInfo GetStageInfo(int id)
        {
            return Find(stages, id);
        }

        /// <summary>
        /// The main stage after stage (0 gives the first); 0 after the last one.
        /// </summary>
        public int GetMainNextStage(int stage)
        {
            return NextStage(mainStages, stage);
        }

        /// <summary>
        /// The tower stage after stage (0 gives the first); 0 after the last one.
        /// </summary>
        public int GetTowerNextStage(int stage)
        {
            return NextStage(towerStages, stage);
        }

        static int NextStage(List<StageInfo> lst, int stage)
        {
            foreach (StageInfo o in lst)
            {
                if (o.id > stage)
                    return o.id;
            }
            return 0;
        }

        /// <summary>
        /// The nearest main stage above stage whose clearing brings new goods to the shop of
        /// shopType; null when no goods wait for a later stage.
        /// </summary>
        public StageInfo GetShopNextStage(int stage, int shopType)
        {
            int next = 0;
            foreach (ShopInfo o in shops.Values)
            {
                if (o.type == shopType && o.stage > stage && (next == 0 || o.stage < next))
                    next = o.stage;
            }
            return GetStageInfo(next);
        }

        public ShopInfo GetShopInfo(int id)
        {
            return Find(shops, id);
        }

        /// <summary>
        /// The goods of one shop type, in id order.
        /// </summary>
        public List<ShopInfo> GetShopInfos(int shopType)
        {
            List<ShopInfo> lst = new List<ShopInfo>();
            foreach (ShopInfo o in shops.Values)
            {
                if (o.type == shopType)
                    lst.Add(o);
            }
            lst.Sort((a, b) => a.id.CompareTo(b.id));
            return lst;
        }

        public LootTypeInfo GetLootTypeInfo(int type)
        {
            return Find(lootTypes, type);
        }

        public SignInfo GetSignInfo(int day)
        {
            return Find(signs, day);
        }

        public TaskInfo GetTaskInfo(int id)
        {
            return Find(tasks, id);
        }

        /// <summary>
        /// Every task, in id order.
        /// </summary>
        public List<TaskInfo> GetTaskInfos()
        {
            List<TaskInfo> lst = new List<TaskInfo>(tasks.Values);
            lst.Sort((a, b) => a.id.CompareTo(b.id));
            return lst;
        }

        /// <summary>
        /// The active entries of a lottery pool (0 general, 1-4 a camp); each is one possible
        /// result, hero lootid times num.
        /// </summary>
        public List<LotteryCustomInfo> GetLotteryCustomInfos(int lotterytype)
        {
            return lotteries.FindAll(o => o.lotterytype == lotterytype && o.active == 1);
        }
    }
}
