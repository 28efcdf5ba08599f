using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Game.Config;
using DraroTia;
using DraroTia.Battle;
using Xunit;

/// <summary>
/// Currency and cost rules, hero slots, and the battle rules through Battle.RunBattle.
/// </summary>
public class ModelRulesTests : IDisposable
{
    // Forced rolls: the queued values in turn (clamped to the range), then the range's top.
    class Rolls : Random
    {
        readonly Queue<int> q;

        public Rolls(params int[] v)
        {
            q = new Queue<int>(v);
        }

        public override int Next(int min, int max)
        {
            return Math.Clamp(q.Count > 0 ? q.Dequeue() : max, min, max - 1);
        }
    }

    public ModelRulesTests()
    {
        ConfigRulesTests.Load();
    }

    public void Dispose()
    {
        RandomUtil.Instance.Random = new Random();
    }

    static Battle NewBattle(params string[][] sides)
    {
        return BattleMgr.NewBattle(null, new List<string>(sides[0]), new List<string>(sides[1]), true, true);
    }

    // Defence 20 and no agi/str/mag; skill 1 only (sid 0: none), costing its qi or cost;
    // totalhp at least 1000.
    static BattleHeroData Set(BattleHeroData h, int attack, int sid = 0, int cost = -1, int energy = 0, int hp = 100000)
    {
        h.totalhp = Math.Max(hp, 1000);
        h.hp = hp;
        h.attack = attack;
        h.defend = 20;
        h.agi = h.str = h.mag = 0;
        h.skillid_1 = sid;
        h.skillid_2 = 0;
        h.energy = energy;
        if (sid > 0)
        {
            SkillInfo s = ConfigMgr.Instance.GetSkillInfo(sid);
            h.skillcost_1 = cost < 0 ? s.vitality : cost;
            h.skill1 = SkillFactory.Instance.CreateSkill(s.script, sid);
        }
        return h;
    }

    // Left NPC 1111 (attack 100) against right NPC 1211 (attack 1, no skill).
    static Battle Duel(int sid, int cost = -1, int energy = 0, int hp = 100000)
    {
        Battle b = NewBattle(new[] { "1111" }, new[] { "1211" });
        Set(b.lstLeftHero[0], 100, sid, cost, energy, hp);
        Set(b.lstRightHero[0], 1);
        return b;
    }

    static List<Dbase> Fights(Battle b)
    {
        return (List<Dbase>)b.report.GetData()["fights"];
    }

    // Steps of the first rounds of duel 0 of the given types: skill "camp#slot", skill hurt
    // "camp-dmg", heal "camp+hp", energy "camp=energy".
    static string Trace(Battle b, int rounds, params string[] types)
    {
        List<string> s = new List<string>();
        List<Dbase> lst = (List<Dbase>)Fights(b)[0]["rounds"];
        for (int i = 0; i < rounds; i++)
        {
            foreach (Dbase st in (List<Dbase>)lst[i]["steps"])
            {
                string t = st.QueryString("type");
                int c = st.QueryInt("camp");
                if (Array.IndexOf(types, t) < 0 || t == "hurt" && st.QueryInt("src") != 2)
                    continue;
                s.Add(t == "skill" ? c + "#" + st.QueryInt("slot") : t == "hurt" ? c + "-" + st.QueryInt("dmg")
                    : t == "heal" ? c + "+" + st.QueryInt("hp") : c + "=" + st.QueryInt("energy"));
            }
        }
        return string.Join(" ", s);
    }

    [Fact]
    public void CurrencyClampsAndCostMgrChecksAndCosts()
    {
        PlayerData p = new PlayerData();
        PlayerProfile pf = p.Profile;
        pf.AddGem(30);
        pf.SubGem(50);
        Assert.Equal(0, pf.Gem);
        pf.Gem = int.MaxValue - 5;
        pf.AddGem(10);
        Assert.Equal(int.MaxValue, pf.Gem);
        pf.SubGem(-1);
        pf.AddGem(-1);
        Assert.Equal(int.MaxValue, pf.Gem);

        pf.AddMoney(100);
        Assert.Equal("", CostMgr.Instance.Check(p, 3, 100));
        Assert.Equal("银两不足", CostMgr.Instance.Check(p, 3, 101));
        Assert.Equal("没有该类型的货币", CostMgr.Instance.Check(p, 99, 1));
        CostMgr.Instance.Cost(p, 99, 1);
        CostMgr.Instance.Cost(p, 3, 40);
        Assert.Equal(60, pf.Money);
        CostMgr.Instance.Cost(p, 3, 100);
        Assert.Equal(0, pf.Money);
    }

    [Fact]
    public void HeroSlotRules()
    {
        Hero h = (Hero)new PlayerData().HeroMgr.Create("h1", null);
        Assert.Throws<Exception>(() => h.HasSkill(4));
        Assert.Equal("", h.SetSkill(1, "s1"));
        Assert.False(h.HasSkill(1));
        Assert.Equal("", h.SetSkill(2, "a"));
        Assert.Equal("a", h.SetSkill(2, "b"));
        h.SetSkill(3, "c");
        h.TakeOffSkill("b");
        Assert.False(h.HasSkill(2));
        Assert.Equal("c", h.TakeOffSkill(3));
        Assert.False(h.HasSkill(3));

        for (int i = 1; i <= 4; i++)
            h.SetEquip(i, "e" + i);
        h.TakeOffEquip("e2");
        Assert.False(h.HasEquip(2) || h.HasEquip("e2"));
        Assert.True(h.HasEquip(3) && h.HasEquip("e4"));
        Assert.Equal("e3", h.TakeOffEquip(3));
        h.TakeOffEquip(1);
        h.TakeOffEquip(4);
        Assert.False(h.HasEquips());
        h.SetEquip(5, "e5");
        Assert.False(h.HasEquips());
    }

    [Theory]
    [InlineData(0, 1, 2)]
    [InlineData(1, 0, 1)]
    public void EmptySideLoses(int left, int right, int result)
    {
        Battle b = NewBattle(left > 0 ? new[] { "1111" } : new string[0], right > 0 ? new[] { "1211" } : new string[0]);
        b.RunBattle();
        Assert.Equal(result, b.report.GetData().QueryInt("result"));
        Assert.Empty(Fights(b));
    }

    // Duel 0: the left hero fells the first right one (hp 1) and so the right side acts first in
    // duel 1, which hits the 30-round cap: an NPC left fells the right, else an NPC right fells the
    // left, else the second actor (the left) falls.
    [Theory]
    [InlineData(true, false, 1)]
    [InlineData(false, true, 2)]
    [InlineData(false, false, 2)]
    public void RoundCapFellsOneHero(bool leftNpc, bool rightNpc, int winner)
    {
        Battle b = NewBattle(new[] { "1111" }, new[] { "1211", "1411" });
        BattleHeroData l = Set(b.lstLeftHero[0], 1);
        Set(b.lstRightHero[0], 1, hp: 1);
        BattleHeroData r = Set(b.lstRightHero[1], 1);
        l.isNpc = leftNpc;
        r.isNpc = rightNpc;
        b.RunBattle();

        Dbase duel = Fights(b)[1];
        Assert.Equal(30, duel.QueryInt("roundCount"));
        Assert.Equal(2, ((List<Dbase>)((List<Dbase>)duel["rounds"])[0]["steps"])[0].QueryInt("camp"));
        Assert.Equal(winner, b.report.GetData().QueryInt("result"));
        Assert.Equal(winner == 1, l.alive);
        Assert.Equal(winner == 2, r.alive);
        Assert.Equal(100000 - 30, winner == 1 ? l.hp : r.hp);
    }

    // Left: skill 4101 (qi 400, steals a tenth of a 400+ foe's energy); right: 4201 (qi 500).
    // A basic attack gives 100 to the attacker and 25 to the defender, up to the qi; a cast spends it.
    [Fact]
    public void EnergyGainCapSpendAndSteal()
    {
        Battle b = Duel(4101, energy: 300);
        Set(b.lstRightHero[0], 1, 4201, energy: 450);
        b.RunBattle();
        Assert.Equal("1=400 2=475 2=500 1=0 2=450 1=50 2=500 1=75 1=175 2=0", Trace(b, 3, "energy"));
        // A buff with no config is refused.
        Assert.Throws<Exception>(() => b.AddBuff(b.lstRightHero[0], 9999));
    }

    // Hero 103 (rank 3, skill grade 4) with groups 5, 22, 36: combo odds 200/(200+400) and
    // 400/(400+400)*0.8; rolls: skill 5's proc, then skill 2's, then skill 3's.
    [Theory]
    [InlineData(new[] { 100, 3333, 4000 }, "1#1 1#2 1#3")]
    [InlineData(new[] { 100, 3333, 4001 }, "1#1 1#2")]
    [InlineData(new[] { 100, 3334 }, "1#1")]
    public void ComboChainsRollEachLink(int[] rolls, string skills)
    {
        PlayerData p = new PlayerData();
        Hero h = (Hero)p.HeroMgr.Create("h1", null);
        h.id = 103;
        int[] gids = { 5, 22, 36 };
        for (int i = 0; i < 3; i++)
            ((Skill)p.SkillMgr.Create("s" + i, null)).gid = gids[i];
        h.S1 = "s0";
        h.SetSkill(2, "s1");
        h.SetSkill(3, "s2");
        Battle b = BattleMgr.NewBattle(p, new List<string> { "h1" }, new List<string> { "1211" }, false, true);
        BattleHeroData l = b.lstLeftHero[0];
        Assert.Equal(new[] { 504, 2204, 3604, 3333, 4000 }, new[] { l.skillid_1, l.skillid_2, l.skillid_3, l.skillcombo_2, l.skillcombo_3 });
        Assert.Equal(0, BattleCalc.CalcSkillProb(0, 501, 1));
        l.energy = l.skillcost_1;
        Set(b.lstRightHero[0], 1);
        RandomUtil.Instance.Random = new Rolls(rolls);
        b.RunBattle();
        Assert.Equal(skills, Trace(b, 1, "skill"));
    }

    // The left casts sid every turn (cost 0) with attack 100 on a foe of defence 20 (-10 a hit).
    [Theory]
    // Multi-hit: base 110; 2 hits at 100% and one at 250%: 2*100 + 265.
    [InlineData(401, 0, false, 1000, 1, "2-465")]
    // Proc by roll (<= 70): base 111 at 200% or 100%.
    [InlineData(2401, 70, false, 1000, 1, "2-212")]
    [InlineData(2401, 71, false, 1000, 1, "2-101")]
    // Grade 9 of another (roll <= 95): base 100 at 250%, as at grade 8.
    [InlineData(2509, 95, false, 1000, 1, "2-240")]
    // Every third cast at 200%, ignoring defence.
    [InlineData(3501, 0, false, 1000, 3, "2-90 2-90 2-200")]
    // 210% on a slowed foe, until the 2-round slow runs out.
    [InlineData(3601, 0, true, 1000, 3, "2-200 2-200 2-90")]
    // Self-damage: 35% of own hp, and twice that (less defence) to the foe.
    [InlineData(3701, 0, false, 1000, 1, "1-350 2-690")]
    // Heal 60% of the damage, capped at totalhp 1000.
    [InlineData(1701, 0, false, 500, 1, "2-90 1+554")]
    [InlineData(1701, 0, false, 990, 1, "2-90 1+1000")]
    public void SkillShapes(int sid, int roll, bool slow, int hp, int rounds, string trace)
    {
        Battle b = Duel(sid, 0, 0, hp);
        if (slow)
            b.buffmgr.AddBuff((int)BuffType.Slow, null, b.lstRightHero[0]);
        RandomUtil.Instance.Random = new Rolls(roll);
        b.RunBattle();
        Assert.Equal(trace, Trace(b, rounds, "hurt", "heal"));
    }
}
