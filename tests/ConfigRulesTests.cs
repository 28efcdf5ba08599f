using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Swift.Lib;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Xunit;

/// <summary>
/// ConfigHelper lookups and the bnCommonHelper formulas on the shipped config rows.
/// </summary>
public class ConfigRulesTests
{
    public ConfigRulesTests()
    {
        Load();
    }

    // The tables as StartUp loads them; Assets/Resources beside tests/ when the build output lies
    // outside the repository (--artifacts-path).
    internal static void Load([CallerFilePath] string src = "")
    {
        if (UnityEngine.Resources.Root == null)
            UnityEngine.Resources.Root = Path.Combine(Path.GetDirectoryName(src), "..", "Assets", "Resources");
        ConfigMgr.Instance = new ConfigMgr();
        ConfigMgr.Instance.Init();
        GlobalConst.LoadConstDb();
    }

    static Hero NewHero(PlayerData p, int id, int level)
    {
        Hero h = (Hero)p.HeroMgr.Create("h1", null);
        h.id = id;
        h.Level = level;
        return h;
    }

    [Fact]
    public void HelperLookupsFollowGroupsAndRanks()
    {
        Assert.Equal(503, ConfigHelper.GetSkillID(5, 3));
        Assert.Equal(0, ConfigHelper.GetSkillID(5, 11));
        Assert.Equal(10, ConfigHelper.GetHighestLvlInSkillGroup(4));
        // Grade rows take the group's columns from its first row.
        Assert.Equal("SkillGp5", ConfigMgr.Instance.GetSkillInfo(503).script);
        Assert.Equal(501, ConfigHelper.GetSkillGroupInfo(5).id);

        Assert.Equal(102, ConfigHelper.GetNextHeroRank(1, 1));
        Assert.Equal(303, ConfigHelper.GetNextHeroRank(3, 1));
        Assert.Equal(0, ConfigHelper.GetNextHeroRank(1, 6));
        // Group 1 reaches rank 6 (cap 30); group 4 stops at rank 4 (cap 25).
        Assert.Equal(30, ConfigHelper.GetHeroTotalMaxLevel(1));
        Assert.Equal(25, ConfigHelper.GetHeroTotalMaxLevel(4));
        Assert.Equal(0, ConfigHelper.GetSectExp(11));
    }

    [Fact]
    public void ForceScoresWeighStatsOfRowsHeroNpcAndEquipment()
    {
        // Hero 101 at level 3 (ratio 2): attack 108, defend 60, hp 1040, agi 48, str 48, mag 36.
        Assert.Equal(836, bnCommonHelper.ForceScoreCalc(1, 1, 3));
        Assert.Equal(836, bnCommonHelper.ForceScoreCalc(NewHero(new PlayerData(), 101, 3)));
        // Fight 1111: 312 + 104 + 275 + 117 = 808, times NpcPowerAmp 1.1.
        Assert.Equal(889, bnCommonHelper.ForceScoreCalc(ConfigMgr.Instance.GetNpcInfo(1111)));
        Assert.Equal(32, bnCommonHelper.ForceScoreCalc_Equip(6013));
        Assert.Equal(0, bnCommonHelper.ForceScoreCalc_Equip(1001));
    }

    [Fact]
    public void LevelsFromExpAtAndAroundEachStep()
    {
        int left;
        // Sect steps are paid by exp equal to their cost, as equipment steps are.
        int[] sect = { 100, 200, 300, 500, 800, 1200, 1700, 2300, 3000, 4000 };
        int total = 0;
        for (int g = 1; g <= sect.Length; g++)
        {
            Assert.Equal(sect[g - 1], ConfigHelper.GetSectExp(g));
            total += sect[g - 1];
            Assert.Equal(g - 1, bnCommonHelper.SectLevelCalc(total - 1, out left));
            Assert.Equal(sect[g - 1] - 1, left);
            Assert.Equal(g, bnCommonHelper.SectLevelCalc(total, out left));
            Assert.Equal(0, left);
            Assert.Equal(g, bnCommonHelper.SectLevelCalc(total + 1, out left));
            Assert.Equal(1, left);
        }

        // Equipment step g of rank r costs 50*r*g (grades 1-3, 1-4, then 1-5) and is paid by exp
        // equal to its cost; rank 1 has no steps.
        int[] top = { 0, 0, 3, 4, 5, 5, 5 };
        for (int r = 2; r <= 6; r++)
        {
            total = 0;
            for (int g = 1; g <= top[r]; g++)
            {
                total += 50 * r * g;
                Assert.Equal(g - 1, bnCommonHelper.EquipLevelCalc(r, total - 1, out left));
                Assert.Equal(50 * r * g - 1, left);
                Assert.Equal(g, bnCommonHelper.EquipLevelCalc(r, total, out left));
                Assert.Equal(0, left);
            }
            Assert.Equal(top[r], bnCommonHelper.EquipLevelCalc(r, total + 7, out left));
            Assert.Equal(7, left);
        }
        Assert.Equal(0, bnCommonHelper.EquipLevelCalc(1, 500, out left));
        Assert.Equal(500, left);
    }

    // Hero 101 at level 1 (attack 99) wearing 6031 (attack +60, +9%), each level adding 10% to both:
    // levels 2 and 4 of the piece.
    [Theory]
    [InlineData(450, 189)]
    [InlineData(1500, 206)]
    public void EquipmentBonusGrowsWithItsLevel(int exp, int attack)
    {
        PlayerData p = new PlayerData();
        Hero h = NewHero(p, 101, 1);
        Stuff st = (Stuff)p.StuffMgr.Create("e1", null);
        st.id = 6031;
        st.Exp = exp;
        h.SetEquip(1, "e1");
        Assert.Equal(attack, h.Attack);
        Assert.Equal(44, h.Str);
    }

    [Fact]
    public void RankUpPropChangeShowsCurrentAndNextRank()
    {
        Hero h = NewHero(new PlayerData(), 101, 3);
        Dictionary<string, int[]> before = bnCommonHelper.PropChangeBeforeUpgrade(h);
        Assert.Equal(new[] { 836, 958 }, before["战力"]);
        Assert.Equal(new[] { 10, 15 }, before["上限"]);
        Assert.Equal(new[] { 1, 2 }, before["气海"]);
        Assert.Equal(new[] { 1040, 1195 }, before["生命"]);
        Assert.Equal(new[] { 108, 123 }, before["攻击"]);
        Assert.Equal(new[] { 36, 40 }, before["内力"]);

        h.Upgrade();
        Assert.Equal(102, h.id);
        Assert.Equal(3, h.Level);
        Assert.Equal(123, h.Attack);
        Assert.Equal(before, bnCommonHelper.PropChangeAfterUpgrade(h));
    }

    [Fact]
    public void RewardTextNamesCurrencyHeroAndItemByRankColour()
    {
        List<Dbase> lst = new List<Dbase>
        {
            new Dbase { { "type", 3 }, { "num", 500 }, { "para", 0 } },
            new Dbase { { "type", 21 }, { "num", 1 }, { "para", 101 } },
            new Dbase { { "type", 22 }, { "num", 1 }, { "para", 6051 } },
        };
        Assert.Equal("银两+500" + Environment.NewLine + "<color=#ffffff>萧寒</color>" + Environment.NewLine
            + "<color=#ff9b2f>赤霄剑</color>", bnCommonHelper.GetRewardStr(lst));
        Assert.Equal("", bnCommonHelper.GetRewardStr(new List<Dbase>()));
    }
}
