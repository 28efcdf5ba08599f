using System;
using System.Globalization;
using System.Reflection;
using Game.Config;

/// <summary>
/// Game-wide constants. LoadConstDb fills them from the config table ConstInfo, one row per field
/// by name.
/// </summary>
public static class GlobalConst
{
    // Main stage ids whose clearing unlocks the wine shop, the market, rank-up, the tower and
    // training.
    public static int WineShopUnlock;
    public static int MarketUnlock;
    public static int UpgradeUnlock;
    public static int ForceShowUnlock;
    public static int TrainUnlock;

    // Gem prices of one and ten draws from the general pool and from the camp pool.
    public static int LotteryCost;
    public static int LotteryTenCost;
    public static int LotteryCampCost;
    public static int LotteryCampTenCost;

    // Gem prices of a paid refresh, and days between the refreshes, of the normal and disband
    // shops.
    public static int NormalShopRefresh;
    public static int DisbandShopRefresh;
    public static int NormalShopTime;
    public static int DisbandShopTime;

    // Idle rewards: seconds per yield cycle, and the most seconds that count.
    public static int AfkCycleTime;
    public static int AfkMaxTime;

    // Scale of an NPC's force score against a hero's.
    public static float NpcPowerAmp;

    public static void LoadConstDb()
    {
        foreach (ConstInfo o in ConfigMgr.LoadTable<ConstInfo>())
        {
            FieldInfo field = typeof(GlobalConst).GetField(o.name);
            if (field == null)
            {
                throw new Exception(string.Format("未知常量{0}", o.name));
            }
            field.SetValue(null, Convert.ChangeType(o.value, field.FieldType, CultureInfo.InvariantCulture));
        }
    }
}
