using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Swift;
using Swift.Lib;
using DraroTia;
using Xunit;

/// <summary>
/// The main screen's dialogs: code, sign-in, tasks, bag, rules, idle rewards and
/// chat, driven by taps on the screens and checked on what they show and on the player's data.
/// </summary>
public class MainDialogsTests
{
    static PlayerProfile P { get { return PlayerMgr.Instance.Player.Profile; } }

    // The save's dates made relative to now: registered `days` ago, idle rewards taken `idle` s ago.
    static TestGame Game(int days = 2, int idle = 0, Action<Dbase> edit = null)
    {
        return new TestGame(editSave: s =>
        {
            Dbase p = s.Query<Dbase>("playerP");
            p["rt"] = TimeUtil.GetTime() - days * 86400000L;
            p["afklgt"] = TimeUtil.GetTime() - idle * 1000L;
            edit?.Invoke(s);
        });
    }

    // The non-empty texts shown under path, in screen order.
    static string Shows(string path)
    {
        return string.Join(" ", Regex.Matches(Engine.Dump(path) ?? "", "text=\"(.+?)\"").Select(m => m.Groups[1].Value));
    }

    // Taps path and waits for the server's answer to open the bonus dialog; returns what it lists.
    static string TapForBonus(string path)
    {
        Assert.True(Engine.Click(path));
        Assert.True(TestGame.StepUntil(() => TestGame.Shown("BonusDlg")));
        string s = Shows("BonusDlg/Lst");
        Engine.Click("BonusDlg/BG");
        return s;
    }

    static string TipAfter(string path)
    {
        Assert.True(Engine.Click(path));
        Assert.True(TestGame.StepUntil(() => TestGame.Shown("TipBox")));
        return TestGame.Text("TipBox/Msg");
    }

    // The item ids of the bag cells shown, in order.
    static string Bag()
    {
        return string.Join(",", Regex.Matches(Engine.Dump("PackDlg/tfContainer"), @"Icon/(?:Item|Equip)/(\d+)").Select(m => m.Groups[1].Value));
    }

    // Taps the first shown bag cell of that item id.
    static void TapCell(int id)
    {
        Transform list = Engine.Find("PackDlg/tfContainer").transform;
        for (int i = 0; i < list.childCount; i++)
        {
            GameObject cell = list.GetChild(i).gameObject;
            if (cell.activeSelf && cell.GetComponent<StuffItemCtrl>().stuffID == id)
            {
                cell.name = "tapped";
                Assert.True(Engine.Click("tapped/Frame"));
                cell.name = "StuffItem";
                return;
            }
        }
        Assert.Fail("no cell " + id);
    }

    [Fact]
    public void RedeemCodeShowsBonusOrServerMessage()
    {
        using (Game())
        {
            Engine.Click("btncdkey");
            Engine.Input("InputBox/ipfInput", "XIAKE2026");
            Assert.Equal("元宝 100 银两 5000", TapForBonus("InputBox/btnOK"));
            Assert.Equal(1100, P.Gem);
            Assert.Equal(55000, P.Money);

            Engine.Click("btncdkey");
            Engine.Input("InputBox/ipfInput", "NOSUCH");
            Assert.Equal("密令无效", TipAfter("InputBox/btnOK"));
        }
    }

    // Registered two days ago: day 1 claimed, days 2-3 open, 4-7 not yet.
    [Fact]
    public void SignInShowsSevenDaysAndClaimsOpenOnes()
    {
        using (Game(days: 2))
        {
            Engine.Click("btnSign");
            Assert.Equal("第1天 元宝 50 已领取", Shows("Day1"));
            Assert.Equal("第2天 银两 5000 领取", Shows("Day2"));
            Assert.Equal("第3天 2 领取", Shows("Day3"));
            Assert.Equal("第4天 武魂 20 未到", Shows("Day4"));
            Assert.True(TestGame.Shown("Day7/WaitTxt"));

            Assert.Equal("银两 5000", TapForBonus("Day2/GetBtn"));
            Assert.Equal("第2天 银两 5000 已领取", Shows("Day2"));
            Assert.Equal(6, P.Sign);
            Assert.Equal(55000, P.Money);
            Assert.True(TestGame.Shown("btnSign/redpoint"));

            Assert.Equal("2", TapForBonus("Day3/GetBtn"));
            Assert.Equal(14, P.Sign);
            Assert.False(TestGame.Shown("btnSign/redpoint"));
            Assert.True(Engine.Click("SignDlg/CloseBtn") && !TestGame.Shown("SignDlg"));
        }
    }

    // Tasks 1 claimed, 3 and 5 finished; task 6 lies past the saved list, so it is under way.
    [Fact]
    public void TasksShowStatesAndClaimFinishedOnes()
    {
        using (Game(edit: s => s.Query<Dbase>("playerP")["task"] = new List<object> { 0L, 2L, 0L, 1L, 0L, 1L }))
        {
            Engine.Click("btntask");
            Func<string> states = () => string.Join(",", Enumerable.Range(1, 6).Select(i => TestGame.Text("TaskDlg/Lst/" + i + "/StateTxt")));
            Assert.Equal("已领取,未完成,已完成,未完成,已完成,未完成", states());
            Assert.Equal("登堂入室 将一名侠客升到10级。 英雄经验 1000 已完成 领取", Shows("TaskDlg/Lst/3"));
            Assert.False(TestGame.Shown("TaskDlg/Lst/1/GetBtn"));

            Assert.Equal("英雄经验 1000", TapForBonus("TaskDlg/Lst/3/GetBtn"));
            Assert.Equal("已领取,未完成,已领取,未完成,已完成,未完成", states());
            Assert.False(TestGame.Shown("TaskDlg/Lst/3/GetBtn"));
            Assert.Equal(21000, P.HeroExp);
            Assert.True(TestGame.Shown("btntask/redpoint"));

            Assert.Equal("银两 2000", TapForBonus("TaskDlg/Lst/5/GetBtn"));
            Assert.Equal(2, P.TaskList[5]);
            Assert.False(TestGame.Shown("btntask/redpoint"));
        }
    }

    static void TwoMoreEquips(Dbase s)
    {
        Dbase stuff = s.Query<Dbase>("stuffP");
        stuff["e7"] = new Dbase { { "token", "e7" }, { "id", 6034L }, { "count", 1L }, { "exp", 150L }, { "htoken", "" } };
        stuff["e8"] = new Dbase { { "token", "e8" }, { "id", 6033L }, { "count", 1L }, { "exp", 0L }, { "htoken", "" } };
    }

    // Free stuff by type, items by id; equipment by rank, then level (e7 6034 is +1), then id.
    [Fact]
    public void BagTabsSortAndShowInfo()
    {
        using (Game(edit: TwoMoreEquips))
        {
            Engine.Click("btnbag");
            Assert.Equal("1001,1002,2001,2002,3001,4001,5001,6052,6034,6031,6033,6014", Bag());
            Engine.Click("tgItems");
            Assert.Equal("1001,1002,2001,2002,3001", Bag());
            Engine.Click("tgEquip");
            Assert.Equal("6052,6034,6031,6033,6014", Bag());
            Assert.Contains("text=\"+1\"", Engine.Dump("PackDlg/tfContainer"));

            TapCell(6034);
            Assert.Equal("<color=#3fa0ff>玉佩</color> <color=#3fa0ff>上品</color>", TestGame.Text("DlgEquipInfo/name") + " " + TestGame.Text("DlgEquipInfo/rank"));
            Assert.Equal("装备类型：饰品", TestGame.Text("DlgEquipInfo/type"));
            Assert.Equal("身法加成：30 <color=blue>+ 3</color> 筋骨加成：30 <color=blue>+ 3</color> 身法加成：6.0% <color=blue>+ 0.6%</color>",
                Shows("DlgEquipInfo/proplist"));
            Assert.False(TestGame.Shown("DlgEquipInfo/btnupgrade") || TestGame.Shown("DlgEquipInfo/btntakeoff"));
            Engine.Click("DlgEquipInfo/btnclose");

            Engine.Click("tgAll");
            TapCell(2002);
            Assert.Equal("上古宝匣 消耗品 1", TestGame.Text("txtname") + " " + TestGame.Text("txttype") + " " + TestGame.Text("txtnum"));
            Assert.Equal("上古流传的宝匣。\n开启可得元宝与一件绝品武器。", TestGame.Text("txtguide"));
            Assert.True(TestGame.Shown("btnuse") && TestGame.Shown("btnbatchuse") && !TestGame.Shown("btnbuy"));

            // In info mode a refresh shows no use buttons, as they have no callbacks.
            DlgItemInfo info = Engine.Find("DlgItemInfo").GetComponent<DlgItemInfo>();
            info.SetData_Info(2002, "i3");
            info.RefreshData_Ins("i3");
            Assert.False(TestGame.Shown("btnuse") || TestGame.Shown("btnbatchuse"));
        }

        // On the All tab as the bag opens (no tab event), an item reward rebuilds the list.
        using (TestGame g = Game())
        {
            Engine.Click("btnbag");
            TapCell(2002);
            Assert.Equal("元宝 100 1", TapForBonus("btnuse"));
            Assert.Equal("1001,1002,2001,3001,4001,5001,6051,6052,6031,6014", Bag());
            Assert.DoesNotContain("Exception", File.ReadAllText(Path.Combine(g.DataDir, "game.log")));
        }
    }

    [Fact]
    public void UsingItemsShowsBonusAndUpdatesBag()
    {
        using (Game())
        {
            Engine.Click("btnbag");
            Engine.Click("tgItems");
            // One of five: the stack and the open info count four.
            TapCell(1001);
            Assert.Equal("英雄经验 500", TapForBonus("btnuse"));
            Assert.Equal(20500, P.HeroExp);
            Assert.Equal("4", TestGame.Text("txtnum"));
            Assert.Equal("4 1 3 1 4", Shows("PackDlg/tfContainer"));
            // All the rest: the stack, its cell and its info go.
            Assert.Equal("英雄经验 2000", TapForBonus("btnbatchuse"));
            Assert.Equal(22500, P.HeroExp);
            Assert.False(TestGame.Shown("DlgItemInfo"));
            Assert.Equal("1002,2001,2002,3001", Bag());

            // An item reward rebuilds the list (the new sword stays under the equipment tab).
            TapCell(2002);
            Assert.Equal("元宝 100 1", TapForBonus("btnuse"));
            Assert.Equal(1100, P.Gem);
            Assert.Contains(PlayerMgr.Instance.Player.StuffMgr.Values, s => ((Stuff)s).id == 6051);
            Assert.Equal("1002,2001,3001", Bag());

            // Tapping use twice before the answer: the second finds the stack gone.
            TapCell(2001);
            Engine.Click("btnbatchuse");
            Engine.Click("btnuse");
            Assert.True(TestGame.StepUntil(() => TestGame.Shown("OKBox")));
            Assert.Equal("找不到物品", TestGame.Text("OKBox/Msg"));
            Assert.Equal(65000, P.Money);

            // A stack pushed down to none: the use is refused before any request.
            TapCell(1002);
            Dbase none = new Dbase { { "rKey", "stuffP" }, { "rInfo", new Dbase { { "i7", new Dbase { { "count", 0L } } } } } };
            PlayerMgr.Instance.ApplyRefresh(new List<object> { none }, false);
            Assert.Equal("数量不足", TipAfter("btnuse"));
        }
    }

    [Fact]
    public void RulesShowByTypeAndAccountResetEndsGame()
    {
        using (TestGame g = Game())
        {
            Engine.Click("btnhero");
            Engine.Click("tsContent/HeroItem/frame");
            Engine.Click("DlgHeroInfo/btnInfo");
            Assert.True(TestGame.Shown("RuleDlg/Skill"));
            Assert.False(TestGame.Shown("RuleDlg/TestDesc"));
            Engine.Click("RuleDlg/CloseBtn");

            Engine.Click("btntest");
            Assert.True(TestGame.Shown("RuleDlg/TestDesc"));
            Assert.False(TestGame.Shown("RuleDlg/Skill"));
            Engine.Click("RuleDlg/TestDesc/ResetBtn");
            Engine.Click("OKCancelBox/btnOK");
            Assert.True(TestGame.StepUntil(() => Engine.QuitRequested));
            Assert.False(RedPointMgr.Instance.CheckKnown("SkillRuleKnown"));
            Dbase save = Dbase.FromJson(File.ReadAllText(g.SavePath));
            Assert.Empty(save.Query<Dbase>("heroP"));
            Assert.Equal(0L, save.Query<Dbase>("playerP").Query<long>("rt"));
        }
    }

    // 7530 s idle at main stage 2 (per minute 15 silver, 8 hero exp, 1.5 sect exp): 125 whole cycles.
    [Fact]
    public void IdleRewardsShowRatesTimeAndCollect()
    {
        using (Game(idle: 7530))
        {
            Engine.Click("btnproduct");
            Assert.Equal("+15/分 +8/分 +1.5/分", Shows("MoneyVal") + " " + Shows("HeroExpVal") + " " + Shows("SectExpVal"));
            Assert.Equal("银两 1875 英雄经验 1000 门派经验 187 0", Shows("AFKDlg/Lst"));
            Engine.Step();
            Assert.StartsWith("02:05:3", TestGame.Text("AFKDlg/TimeVal"));

            Assert.Equal("银两 1875 英雄经验 1000 门派经验 187", TapForBonus("AFKDlg/GetBtn"));
            Assert.False(TestGame.Shown("AFKDlg"));
            Assert.Equal(51875, P.Money);
            Assert.Equal(21000, P.HeroExp);
            Assert.Equal(487, P.SectExp);

            Engine.Click("btnproduct");
            Assert.Equal("0", Shows("AFKDlg/Lst"));
            Assert.Equal("暂无挂机收益", TipAfter("AFKDlg/GetBtn"));
            Assert.True(TestGame.Shown("AFKDlg"));
        }
    }

    [Fact]
    public void ChatShowsHistoryAndSharedSlogan()
    {
        using (Game())
        {
            Engine.Click("btnchat");
            Assert.True(TestGame.StepUntil(() => Shows("ChatDlg/Lst") == "江湖百晓生：欢迎来到江湖！"));

            // Hero 306 (rank 6, level 12, first in the list) may share its slogan; chat stays open.
            Engine.Click("btnhero");
            Engine.Click("tsContent/HeroItem/frame");
            Engine.Click("btnchat");
            Engine.Click("DlgHeroInfo/btnslogan");
            Engine.Click("OKCancelBox/btnOK");
            Assert.True(TestGame.StepUntil(() => Shows("ChatDlg/Lst") == "江湖百晓生：欢迎来到江湖！ 少侠：【铁牛】俺这双拳头，专打不平事！"));
        }
    }
}
