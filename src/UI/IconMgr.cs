/*
 * Loads sprites from Resources under Icon/<kind>/<name>, one thin wrapper per kind over a shared
 * loader.
 */
using UnityEngine;

/// <summary>
/// Sprites by kind and name: Resources Icon/&lt;kind&gt;/&lt;name&gt;.
/// </summary>
public static class IconMgr
{
    public static Sprite GetHero(string icon) { return Get("Hero", icon); }
    public static Sprite GetNpc(string icon) { return Get("Npc", icon); }
    public static Sprite GetCamp(string camp) { return Get("Camp", camp); }
    public static Sprite GetHeroFrame(string rank) { return Get("HeroFrame", rank); }
    public static Sprite GetComFrame(string rank) { return Get("ComFrame", rank); }
    public static Sprite GetRankbg(string bg) { return Get("Rankbg", bg); }
    public static Sprite GetRankIcon(string icon) { return Get("RankIcon", icon); }
    public static Sprite GetItem(string icon) { return Get("Item", icon); }
    public static Sprite GetEquip(string icon) { return Get("Equip", icon); }
    public static Sprite GetBonus(string key) { return Get("Bonus", key); }
    public static Sprite GetBuff(string icon) { return Get("Buff", icon); }
    public static Sprite GetSkillTag(string tag) { return Get("SkillTag", tag); }

    // Combo odds come in 1/10000; there is one picture per 10% step.
    public static Sprite GetProbability(int p) { return Get("Probability", p / 1000); }

    /// <summary>
    /// The name is an object so int keys also work: string concatenation writes them in decimal, so
    /// Get("Probability", 4) loads "Icon/Probability/4". A missing path yields whatever
    /// Resources.Load returns, with no fallback here.
    /// </summary>
    static Sprite Get(string kind, object name)
    {
        return Resources.Load<Sprite>("Icon/" + kind + "/" + name);
    }
}
