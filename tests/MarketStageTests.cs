/*
 * Drives the game client through screen paths: it clicks buttons, steps frames until a condition
 * holds, and compares shown text with strings built from the config and the edited save. TestGame
 * sets up each scene. Save edits the save copy before login, and Seed swaps the shared random
 * source so draws and battles repeat from run to run. Fight fixes the order a battle needs: seed,
 * fight, skip the playback, close it, then wait for the summary. The CheckTrial theory has no
 * TestGame, so it loads the config tables itself and calls the helper directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Game.Config;
using DraroTia;
using DraroTia.Battle;
using DraroTia.Business;
using Xunit;

/// <summary>
/// The test battle, market, lottery, main and tower stages and trials against the server stand-in;
/// numbers from the config and save.
/// </summary>
public class MarketStageTests
{
    /// <summary>
    /// An expression-bodied property, so each read goes back to PlayerMgr and sees the profile
    /// after any refresh the server pushed.
    /// </summary>
    static PlayerProfile Pf => PlayerMgr.Instance.Player.Profile;

    static string T(string path) => TestGame.Text(path);

    /// <summary>
    /// Joins the texts with single spaces; the expected strings are written the same way, so
    /// Ts("a", "b") must equal "textOfA textOfB".
    /// </summary>
    static string Ts(params string[] paths) => string.Join(" ", paths.Select(T));

    static bool Shown(string path) => TestGame.Shown(path);

    /// <summary>
    /// The path is the assertion message, so a failed click names the button it could not reach.
    /// </summary>
    static void Click(string path) => Assert.True(Engine.Click(path), path);

    /// <summary>
    /// Fails the test when StepUntil gives up rather than returning false.
    /// </summary>
    static void Until(Func<bool> cond) => Assert.True(TestGame.StepUntil(cond));

    /// <summary>
    /// Searches the whole dump, for toasts and tips that have no fixed path.
    /// </summary>
    static bool Seen(string text) => Engine.Dump().Contains(text);

    /// <summary>
    /// Same seed, same sequence of rolls; reseeding just before an action makes its outcome fixed.
    /// </summary>
    static void Seed(int n) => RandomUtil.Instance.Random = new System.Random(n);

    /// <summary>
    /// Converts a local time into the form the save fields hold, for the "lmrt", "lmonrt" and
    /// "lotst" timestamps.
    /// </summary>
    static long Ms(DateTime t) => TimeUtil.GetTime(t);

    // Sets profile fields of the save copy.
    static Action<Dbase> Save(params object[] kv) => s =>
    {
        // Arguments come in key/value pairs; an odd count throws IndexOutOfRangeException on kv[i
        // + 1], and a key that is not a string throws InvalidCastException.
        for (int i = 0; i < kv.Length; i += 2)
            s.Query<Dbase>("playerP")[(string)kv[i]] = kv[i + 1];
    };

    /// <summary>
    /// Keeps only the children whose own active flag is set, in hierarchy order, so hidden pooled
    /// items do not count.
    /// </summary>
    static List<Transform> Kids(string path)
    {
        List<Transform> lst = new List<Transform>();
        Transform ts = Engine.Find(path).transform;
        for (int i = 0; i < ts.childCount; i++)
            if (ts.GetChild(i).gameObject.activeSelf)
                lst.Add(ts.GetChild(i));
        return lst;
    }

    // Team dialog: picks a hero by token; the picked (green) tokens.
    static void Hero(string token)
    {
        // Renames the matching item to its token so Click can reach it by path; no match gives
        // null from Find and a NullReferenceException.
        Kids("TeamDlg/HeroLst").Find(c => c.GetComponent<HeroItemCtrl>().heroToken == token).name = token;
        // A click toggles the pick: the second pass over h1 to h4 deselects the three picked and
        // picks h4, leaving only "h4".
        Click("TeamDlg/HeroLst/" + token + "/frame");
    }

    /// <summary>
    /// Tokens of the visible items whose green selection marker is active, in list order.
    /// </summary>
    static string Team() => string.Join(" ", Kids("TeamDlg/HeroLst").FindAll(c => c.Find("SelGreen").gameObject.activeSelf)
        .ConvertAll(c => c.GetComponent<HeroItemCtrl>().heroToken));

    // Fights, skips the playback, closes it and waits for the summary.
    static void Fight()
    {
        // Seeded before the fight button so the battle's rolls, and so the win or loss, are the
        // same each run.
        Seed(1);
        Click("TeamDlg/FightBtn");
        Click("BattleDlg/SkipBtn");
        // The close button appears only once the skipped playback ends, so it cannot be clicked
        // straight after the skip.
        Until(() => Shown("BattleDlg/CloseBtn"));
        Click("BattleDlg/CloseBtn");
        Until(() => Shown("SummaryDlg"));
    }

    [Fact]
    public void TestBattlePlaysItsReportInFightOrder()
    {
        using (new TestGame(withServer: false, login: false))
        {
            // The test button draws from the shared random too; seeding before it makes its battle
            // repeatable.
            Seed(1);
            Click("DlgLogin/btnTest");
            // Reseeded so this local battle, with the same NPC ids, repeats the one the button
            // ran, and the report strings can match.
            Seed(1);
            Battle b = BattleMgr.NewBattle(null, "1211 1511 1811".Split().ToList(), "1111 1411 1711".Split().ToList(), true, true);
            b.RunBattle();
            Dbase rep = b.report.GetData();
            // The test button writes its report into the ID input field.
            Assert.Equal(rep.ToString(), Engine.Find("DlgLogin/ipfMyID").GetComponent<InputField>().text);

            // Per duel: fighter indexes left and right / side acting first > winner. The survivor
            // stays; the loser's side sends its next hero, who acts first.
            Assert.Equal("00/1>2 10/1>1 11/2>2 21/1>1 22/2>1 1", string.Join(" ", rep.QueryDbaseList("fights").ConvertAll(f => ((Dbase)f["left"]).QueryInt("index") + ""
                + ((Dbase)f["right"]).QueryInt("index") + "/" + f.QueryDbaseList("rounds")[0].QueryDbaseList("steps")[0].QueryInt("camp") + ">" + f.QueryInt("win"))) + " " + rep.QueryInt("result"));

            // Playback: the first duel's fighters enter, then skip to the end.
            Engine.Step();
            // Six paths: name, order and hp text for the Left side, then the same three for the
            // Right side.
            string[] who = "Left Right".Split().SelectMany(x => new[] { "Hero/HeroPoint/BatHeroItem/NameTxt", "Hero/HeroPoint/BatHeroItem/OrderTxt", "Hp/HpTxt" }
                .Select(y => x + y)).ToArray();
            Assert.Equal("第1场 青衫剑客 1 1300/1300 山寨喽啰 1 1100/1100", T("InfoTxt") + " " + Ts(who));
            Click("BattleDlg/SkipBtn");
            Until(() => Shown("BattleDlg/CloseBtn"));
            // After the skip: result, last round and the last duel's fighters with their final hp.
            Assert.Equal("胜利 第5回合 黑风寨主 3 456/2400 五毒教徒 3 0/1700", Ts("ResultTxt", "BattleDlg/RoundTxt") + " " + Ts(who));
            Assert.True(Shown("RightHero/LoseOb") && !Shown("LeftHero/LoseOb") && !Shown("BattleDlg/SkipBtn"));
        }
    }

    [Fact]
    public void MarketSortsGoodsCountsDownRefreshesAndSells()
    {
        // Captured once so every time check in the test counts from the same midnight.
        DateTime today = DateTime.Today;
        Action<Dbase> edit = s =>
        {
            Save("mstage", 3L, "gem", 170L, "lmrt", Ms(DateTime.Now), "lmonrt", Ms(today.AddDays(-10).AddHours(12)))(s);
            // Saved after goods of higher ids.
            s.Query<Dbase>("shop2")["24"] = new Dbase { { "so", false } };
        };
        using (new TestGame(editSave: edit))
        {
            Func<string> goods = () => string.Join(" ", Kids("ShopDlg/Content").ConvertAll(c =>
                c.Find("NameTxt").GetComponent<Text>().text + (c.Find("SoldOut").gameObject.activeSelf ? "x" : "")));
            Click("MainDlg/btnmenpai");
            Click("DlgMenpai/MarketBtn");
            Assert.Equal("小还丹 灵魂石 铁剑x 布衣 170 通过第5关后，刷新集市将有机会出现更高级的货物", goods() + " " + Ts("GemBar/Gem", "ShopDlg/TipTxt"));
            Assert.False(Shown("ShopDlg/RefreshBtn"));
            // Basic and normal goods come back at the next 08:00.
            Action at8 = () =>
            {
                Engine.Step();
                // Substring(5) drops the five-character label "刷新时间：" in front of the time span.
                TimeSpan left = TimeSpan.Parse(T("ShopDlg/RefreshTime").Substring(5));
                // Before 08:00 the next refresh is today at 08:00, else tomorrow's (midnight + 32
                // h); e.g. at 21:00 it is 11 hours off. Frame time allows ±2 s.
                Assert.InRange((today.AddHours(DateTime.Now.Hour < 8 ? 8 : 32) - DateTime.Now - left).TotalSeconds, -2, 2);
            };
            at8();
            Click("ShopDlg/Tabs/Tg1");
            at8();
            // Substring(2, 3) takes the stage, e.g. "第8关", out of the tip text.
            Assert.Equal("大还丹 侠客令 急行令 第8关", goods() + " " + T("ShopDlg/TipTxt").Substring(2, 3));
            Click("ShopDlg/RefreshBtn");
            Assert.Equal("是否花费20元宝刷新集市", T("OKCancelBox/Msg"));
            Click("OKCancelBox/btnOK");
            // The refresh goes through the server, so the test steps until the list changes.
            Until(() => goods() == "大还丹 侠客令 急行令 铁盔");

            // The assignment returns the new name "helmet", which becomes the clicked path for the
            // fourth visible item.
            Action helmet = () => Click(Kids("ShopDlg/Content")[3].name = "helmet");
            helmet();
            Click("DlgEquipInfo/btnbuy");
            Until(() => Shown("BonusDlg"));
            // 170 gems less the 20 for the refresh leaves 150, and the helmet takes the rest, down
            // to 0.
            Assert.Equal("大还丹 侠客令 急行令 铁盔x 0", goods() + " " + T("GemBar/Gem"));
            helmet();
            Assert.True(Seen("该商品已售罄"));

            // No gems: the server's message, the goods as they were.
            Click("ShopDlg/RefreshBtn");
            // With 0 gems the refresh is refused and the list stays as it was.
            Click("OKCancelBox/btnOK");
            Until(() => Seen("元宝不足"));
            Assert.Equal("大还丹 侠客令 急行令 铁盔x", goods());

            // Disband goods: every 30 days, shown in days.
            Click("ShopDlg/Tabs/Tg2");
            // The cast truncates, so 19.6 days left shows as 19.
            int days = (int)(today.AddDays(20).AddHours(8) - DateTime.Now).TotalDays;
            Assert.Equal("上古宝匣 灵魂石 玉佩 刷新时间：" + days + "天", goods() + " " + T("ShopDlg/RefreshTime"));
        }
    }

    // Rank from the portrait's frame, '*' when highlighted.
    static string Drawn(string slot)
    {
        Transform h = Engine.Find(slot + "/BonusItem/Hero/HeroItem").transform;
        string frame = h.Find("frame").GetComponent<Image>().sprite.name;
        // The last character of the frame sprite's name is the rank digit; "*" is added when the
        // highlight is on.
        return frame.Substring(frame.Length - 1) + (h.Find("Highlight").gameObject.activeSelf ? "*" : "");
    }

    static string Ten() => string.Join(" ", Enumerable.Range(1, 10).Select(i => Drawn("TenPanel/" + i)));

    [Fact]
    public void LotteryShowsCampPoolDrawsAndRepeats()
    {
        // Sets "lott" to 2 and the lottery time an hour back, which puts the camp timer in the
        // 22:5x range checked below.
        using (new TestGame(editSave: Save("lott", 2L, "lotst", Ms(DateTime.Now.AddHours(-1)))))
        {
            Click("MainDlg/btnmenpai");
            Click("DlgMenpai/WineBtn");
            Engine.Step();
            Assert.Equal("西阵营 — 当前卡池：【西】", Ts("TitleTxt", "CampTxt"));
            Assert.Matches("^— 22:5\\d:\\d\\d 后将切换至【南】阵营$", T("CampPanel/TimeTxt"));
            // Only the current camp's image is plain white.
            Assert.Equal("grey white grey grey", string.Join(" ", Enumerable.Range(1, 4).Select(i =>
                Engine.Find("CampPanel/" + i).GetComponent<Image>().color.Equals(Color.white) ? "white" : "grey")));

            // Normal pool, roll 7 of 8: hero 105 (rank 5).
            Seed(8);
            Click("LotteryDlg/NormOneBtn");
            Until(() => Shown("OnePanel"));
            Assert.Equal("5* 970 6", Drawn("OnePanel/Content") + " " + Pf.Gem + " " + PlayerMgr.Instance.Player.HeroMgr.Count);
            Click("OnePanel/BackBtn");

            // Camp pool 2 (202, 203, 205), then the same pool again from the panel's own button.
            Seed(3);
            Click("LotteryDlg/CampTenBtn");
            Until(() => Shown("TenPanel"));
            // Ten ranks, the shown cost, then gems: 970 less 360 leaves 610.
            Assert.Equal("2 5* 5* 2 3 2 2 5* 3 3 360 610", Ten() + " " + T("TenPanel/CostTxt") + " " + Pf.Gem);
            string first = Ten();
            Click("TenPanel/TenBtn");
            Until(() => Ten() != first);
            // The panel's own ten button redraws, and the test waits until the ranks change; gems
            // and hero count follow.
            Assert.Equal("3 5* 5* 2 2 5* 2 5* 5* 3 250 26", Ten() + " " + Pf.Gem + " " + PlayerMgr.Instance.Player.HeroMgr.Count);
        }
    }

    [Fact]
    public void StageLossRoutesThenWinRewardsAndNextStage()
    {
        using (new TestGame())
        {
            Assert.Equal("第3关 林间剑影", Ts("ChallengeDlg/StageTxt", "ChallengeDlg/NameTxt"));
            Click("ChallengeDlg/GoBtn");
            Assert.Equal("第3关 林间剑影 一名剑客拦住了去路。 2 4", Ts("StageViewDlg/StageTxt", "StageViewDlg/NameTxt", "DescTxt")
                + " " + Kids("StageViewDlg/HeroLst").Count + " " + Kids("StageViewDlg/BonusLst").Count);
            Click("StageViewDlg/BattleBtn");
            // Stage name, enemies shown, and the five heroes offered.
            Assert.Equal("林间剑影 2 5", T("TeamDlg/NameTxt") + " " + Kids("TeamDlg/EnemyLst").Count + " " + Kids("TeamDlg/HeroLst").Count);
            Click("TeamDlg/FightBtn");
            // Fighting with no hero picked is refused with a message.
            Assert.True(Seen("请选择上阵英雄"));
            "h1 h2 h3 h4".Split().ToList().ForEach(Hero);
            Assert.True(Seen("最多上阵3名英雄"));
            Assert.Equal("h1 h2 h3 上阵：3/3", Team() + " " + T("TeamDlg/CountTxt"));
            "h1 h2 h3 h4".Split().ToList().ForEach(Hero);
            Assert.Equal("h4", Team());

            // Lost: the rank-up route is locked below stage 4; training opens the heroes once.
            Fight();
            Assert.True(Shown("SummaryDlg/Lose") && !Shown("SummaryDlg/Win") && Shown("HeroLvBtn/RedP"));
            Click("Lose/HeroQualityBtn");
            Assert.True(Seen("完成第4关可解锁【进阶】") && Shown("SummaryDlg"));
            Click("Lose/HeroLvBtn");
            Assert.True(Shown("DlgHeroList") && !Shown("SummaryDlg"));
            Click("MainDlg/btnfight");
            Click("ChallengeDlg/GoBtn");
            Click("StageViewDlg/BattleBtn");
            Fight();
            // Opening the hero list once cleared the training dot, so a second loss does not show
            // it.
            Assert.False(Shown("HeroLvBtn/RedP"));
            Click("Lose/AgainBtn");
            // Again reopens the team dialog with the last pick kept.
            Assert.Equal("林间剑影 h4", T("TeamDlg/NameTxt") + " " + Team());

            Hero("h4");
            // h4 was kept, so its click deselects it, and h1 is picked alone.
            Hero("h1");
            Fight();
            Assert.True(Shown("SummaryDlg/Win"));
            Assert.Equal("4 3 51500", Kids("Win/BonusLst").Count + " " + Pf.MainStage + " " + Pf.Money);
            Click("Win/NextBtn");
            Assert.Equal("第4关 刀客来袭", Ts("StageViewDlg/StageTxt", "StageViewDlg/NameTxt"));
        }
    }

    [Fact]
    public void TowerRetriesItsFloorAndGoesStraightToTheNextTeam()
    {
        using (new TestGame(editSave: Save("mstage", 5L)))
        {
            Click("MainDlg/btnjianghu");
            Click("DlgJianghu/TowerBtn");
            Hero("h4");
            Fight();
            Click("Lose/AgainBtn");
            Assert.Equal("试剑塔第1层", T("TeamDlg/NameTxt"));
            Hero("h4");
            Hero("h5");
            Fight();
            // Reward count, then tower stage, gems and soul after the win.
            Assert.Equal("2 101 1020 110", Kids("Win/BonusLst").Count + " " + Pf.TowerStage + " " + Pf.Gem + " " + Pf.Soul);
            Click("Win/NextBtn");
            Assert.Equal("试剑塔第2层", T("TeamDlg/NameTxt"));
        }
    }

    [Fact]
    public void TrialShowsRanksOddsAndWhetherItHolds()
    {
        using (new TestGame(editSave: Save("mstage", 6L, "trial", 2L)))
        {
            Click("MainDlg/btnjianghu");
            Click("DlgJianghu/TrainBtn");
            Assert.Equal("融会贯通 上品以上武功：0/2 类别要求：兵刃 一二连携：0.00%（需20.00%） 二三连携：0.00%（需0.00%） 条件未达成",
                Ts("TrialDlg/NameTxt", "RankTxt", "CatTxt", "Prob2Txt", "Prob3Txt", "ResultTxt"));

            // Free skills, higher rank first; one picked is too few.
            Click("SkillPanel/s1/btn");
            Assert.Equal("s7 s5 s3 s4 s9 s6", string.Join(" ", Kids("DlgSelectSkill/tfContainer").ConvertAll(c => c.name)));
            Click("DlgSelectSkill/tfContainer/s7/frame");
            Assert.Equal("上品以上武功：1/2 条件未达成", Ts("RankTxt", "ResultTxt"));
            Click("SkillPanel/s2/btn");
            Click("DlgSelectSkill/tfContainer/s6/frame");
            Click("SkillPanel/s3/btn");
            Click("DlgSelectSkill/tfContainer/s9/frame");
            // 400/(400+300), and 300/(300+400) * 0.8.
            Assert.Equal("上品以上武功：2/2 类别要求：兵刃 一二连携：57.14%（需20.00%） 二三连携：34.29%（需0.00%） 条件达成", Ts("RankTxt", "CatTxt", "Prob2Txt", "Prob3Txt", "ResultTxt"));
            // The skill panel's combo labels show the same odds as the trial texts.
            Assert.Equal("57.14% 34.29%", Ts("txtcombo12", "txtcombo23"));

            // Dragging s2 onto s1 reorders them, and both link odds are worked out again.
            Assert.True(Engine.Drag("SkillPanel/s2", "SkillPanel/s1"));
            Assert.Equal("一二连携：42.86%（需20.00%） 二三连携：40.00%（需0.00%） 条件达成", Ts("Prob2Txt", "Prob3Txt", "ResultTxt"));
        }
    }

    // Two of rank 3+, two weapon skills (1), odds 1-2 at least 50%, 2-3 at least 30%.
    [Theory]
    [InlineData(null, false, "0 0 0 ")]
    [InlineData(new[] { 24, 4, 5 }, false, "1 5000 4800 1,1,1")]
    [InlineData(new[] { 42, 22, 36 }, false, "3 5556 4000 2,1,2")]
    [InlineData(new[] { 24, 22, 33 }, false, "3 4286 4571 1,1,1")]
    [InlineData(new[] { 22, 5, 42 }, false, "2 6667 2286 1,1,2")]
    [InlineData(new[] { 22, 24, 33 }, true, "3 5714 4000 1,1,1")]
    public void CheckTrialNeedsRanksCategoriesAndBothOdds(int[] gids, bool ok, string outs)
    {
        // No TestGame here, so the tables must be loaded before CheckTrial reads them.
        ConfigRulesTests.Load();
        // A null row stands for "no trial": the outs are all zeros and an empty category list.
        TrialInfo info = gids == null ? null : new TrialInfo { require_rank = 3, require_rank_num = 2, categories = "1,1", require_probability_2 = 5000, require_probability_3 = 3000 };
        int rCnt, prob2, prob3;
        List<int> cats;
        Assert.Equal(ok, bnCommonHelper.CheckTrial(info, gids ?? new[] { 22, 24, 33 }, out rCnt, out prob2, out prob3, out cats));
        // Outs are rank count, both odds in hundredths of a percent (5714 is 57.14%, set against
        // the 5000 needed) and the categories joined by commas.
        Assert.Equal(outs, rCnt + " " + prob2 + " " + prob3 + " " + string.Join(",", cats));
    }
}
