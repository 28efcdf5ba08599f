namespace Game.Config
{
    /// <summary>
    /// Reward types share the currency codes of CostFunc.cs; 21 is a hero and 22 an item.
    /// </summary>
    public static class BonusType
    {
        /// <summary>
        /// The loot type's name from config; empty for a type with no row.
        /// </summary>
        public static string GetBonusName(int type)
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(type);
            return info == null ? string.Empty : info.name;
        }
    }

    /// <summary>
    /// Currency codes that pick a loot type row.
    /// </summary>
    public enum AwardType
    {
        Gem = 1,
        Money = 3,
        DisbandCoin = 8,
    }

    /// <summary>
    /// Reward types beyond the currencies, hero (21) and item (22).
    /// </summary>
    public enum RewardType
    {
        PetStone = 23,
    }

    public enum ShopType
    {
        Basic = 0,
        Normal = 1,
        Disband = 2,
    }

    /// <summary>
    /// Equipment slots: the sub_type of an item of type 100.
    /// </summary>
    public static class ItemSubTypeDefine
    {
        public const int Weapon = 1;

        public const int Armor = 2;

        public const int Helmet = 3;

        public const int Accessory = 4;

        public static string GetName(int val)
        {
            switch (val)
            {
                case Weapon:
                    return "武器";
                case Armor:
                    return "护甲";
                case Helmet:
                    return "头冠";
                case Accessory:
                    return "饰品";
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Damage types of skills, which are also the weapon types of heroes (HeroInfo.type).
    /// </summary>
    public static class DamageTypeDefine
    {
        public const int Weapon = 1;

        public const int Fist = 2;

        public const int Inner = 3;

        public static string GetName(int val)
        {
            switch (val)
            {
                case Weapon:
                    return "兵刃";
                case Fist:
                    return "拳掌";
                case Inner:
                    return "内功";
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Skill categories: the hero type a skill fits, with 0 fitting any hero.
    /// </summary>
    public static class SkillCategoryDefine
    {
        public const int Any = 0;

        public static string GetName(int val)
        {
            return val == Any ? "通用" : DamageTypeDefine.GetName(val);
        }
    }
}
