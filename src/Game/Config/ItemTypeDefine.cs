/*
 * Defines integer codes for item categories and maps each code to a Chinese display name.
 */
namespace Game.Config
{
    public static class ItemTypeDefine
    {
        public const int EXP = 1;

        public const int Consume = 2;

        public const int Spirit = 3;

        public const int RandomHero = 4;

        public const int TimeItem = 5;

        public const int Equip = 100;

        public static string GetName(int val)
        {
            switch (val)
            {
                case EXP:
                    return "经验";
                case Consume:
                    return "消耗品";
                case Spirit:
                    return "灵魂石";
                case RandomHero:
                    return "英雄随机卡";
                case TimeItem:
                    return "时间道具";
                case Equip:
                    return "装备";
            }

            // Any code without a case, such as 0 or 6 through 99, falls through the switch and
            // gets an empty string instead of an exception.
            return string.Empty;
        }
    }
}
