/*
 * Tests the hero list, hero info, equipment, skill, skill list and quick rank-up screens by
 * tapping, pressing and dragging paths through Engine, then checking the texts shown and the
 * player's data. Each test runs inside a TestGame, sometimes with its save edited before loading.
 * Server replies arrive only as the game is stepped, so checks that follow a request wait with
 * Until. The small helpers read PlayerMgr.Instance.Player on every call, so they are only
 * meaningful inside the using block of a running TestGame.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Swift.Lib;
using DraroTia;
using Xunit;

/// <summary>
/// Hero screens against the server stand-in; numbers from the config tables.
/// </summary>
public class HeroScreensTests
{
    /// <summary>
    /// Prefix for paths under the hero info dialog; for example, T(D + "name") reads
    /// DlgHeroInfo/name.
    /// </summary>
    const string D = "DlgHeroInfo/";

    /// <summary>
    /// Read fresh on each use, so it always follows the game the enclosing TestGame started.
    /// </summary>
    static PlayerData P => PlayerMgr.Instance.Player;

    /// <summary>
    /// A hard cast, so the token must name a hero in HeroMgr.
    /// </summary>
    static Hero H(string token) => (Hero)P.HeroMgr.Query(token);

    /// <summary>
    /// After a take-off or put-on, tests wait on this flag to know the reply has reached the local
    /// data.
    /// </summary>
    static bool Used(string token) => ((Stuff)P.StuffMgr.Query(token)).Used;

    static string T(string path) => TestGame.Text(path);

    static bool Shown(string path) => TestGame.Shown(path);

    /// <summary>
    /// The path doubles as the failure message, so a missing button fails at the tap rather than at
    /// a later text check.
    /// </summary>
    static void Click(string path) => Assert.True(Engine.Click(path), path);

    /// <summary>
    /// Steps the game dt at a time until cond holds. With dt 0 the code runs without the clock
    /// moving, so waiting for a reply does not advance a held button's repeat timer.
    /// </summary>
    static void Until(Func<bool> cond, float dt = 1f / 30f) => Assert.True(TestGame.StepUntil(cond, dt: dt));

    /// <summary>
    /// Searches the whole dump, for messages whose dialog path the test does not pin down.
    /// </summary>
    static bool Seen(string text) => Engine.Dump().Contains(text);

    // The shown children under path: name (or hero/skill token), '*' when its red point shows.
    static string Kids(string path)
    {
        // Builds a string such as "h5* h1* h2* h3 h4", so that order, visibility and red points
        // are checked in one comparison.
        List<string> lst = new List<string>();
        Transform ts = Engine.Find(path).transform;
        for (int i = 0; i < ts.childCount; i++)
        {
            // Only a direct child named redpoint counts; a cell without one never gets a star.
            Transform c = ts.GetChild(i), red = c.Find("redpoint");
            // Hero cells give their hero token and skill cells their skill token; any other child,
            // such as RankUpFastItem, falls back to its object name.
            string name = c.GetComponent<HeroItemCtrl>()?.heroToken ?? c.GetComponent<SkillItemCtrl>()?.skillToken ?? c.name;
            // Hidden children are left out, so only the entries on screen count.
            if (c.gameObject.activeSelf)
                lst.Add(name + (red != null && red.gameObject.activeSelf ? "*" : ""));
        }
        return string.Join(" ", lst);
    }

    static string Heroes() => Kids("DlgHeroList/goList/tsContent");

    /// <summary>
    /// The HeroItem path matches the first cell of the filtered list; a later cell needs the #n
    /// form used further down.
    /// </summary>
    static void OpenHero(string filter)
    {
        Click("MainDlg/btnhero");
        Click("DlgHeroList/goFilter/" + filter);
        Click("DlgHeroList/goList/tsContent/HeroItem/frame");
    }

    /// <summary>
    /// Odds for slots 1-2 and slots 2-3, joined so that one assertion covers both.
    /// </summary>
    static string Combos() => T("txtcombo12") + " " + T("txtcombo23");

    [Fact]
    public void HeroListSortsFiltersDotsAndBrowses()
    {
        using (new TestGame())
        {
            Click("MainDlg/btnhero");
            // Level order; dots only on the first three (h3 has a free skill too).
            Assert.Equal("h5* h1* h2* h3 h4", Heroes());
            Click("DlgHeroList/goFilter/camp4");
            Assert.Equal("h3 h4", Heroes());
            Click("DlgHeroList/goFilter/all");
            Assert.Equal("h5* h1* h2* h3 h4", Heroes());

            // The first cell is h5, the top by level. btnnext moves one place down the list to h1
            // at level 10, and btnpre comes back to h5 at level 12.
            Click("DlgHeroList/goList/tsContent/HeroItem/frame");
            Assert.Equal("<color=#ff4040>铁牛</color>", T(D + "name"));
            Click(D + "btnnext");
            Assert.Equal("<color=#4fd34f>萧寒</color> 10", T(D + "name") + " " + T("heroprop/level/val"));
            Click(D + "btnpre");
            Assert.Equal("12", T("heroprop/level/val"));
        }
    }

    [Fact]
    public void HeroInfoShowsStatsLevelsUpGradesUpTakesOffResetsAndShares()
    {
        using (new TestGame())
        {
            // A tap, and a new press within 0.3 s: the tap's repeat stops, so nothing more is sent
            // at 0.3 s from the first press.
            OpenHero("camp2");
            Assert.True(Engine.Press(D + "btnuplevel"));
            Engine.Step(0.2f);
            Engine.Release(D + "btnuplevel");
            // Waits only for the tap's single level, with the clock held still.
            Until(() => T("heroprop/level/val") == "7", 0);
            Assert.True(Engine.Press(D + "btnuplevel"));
            Engine.Step(0.2f);
            Assert.False(TestGame.StepUntil(() => T("heroprop/level/val") != "7", 0.3, 0));
            // Holding: a level each 0.3 s (replies waited for) up to 10; 11 costs dust: confirm.
            for (int lv = 8; lv <= 11; lv++)
            {
                Engine.Step(0.3f);
                // For example, at lv 11 the level must stay at 10 while the confirm dialog is
                // shown; for lv 8 to 10 the dialog must stay hidden.
                Until(() => T("heroprop/level/val") == Math.Min(lv, 10).ToString() && Shown("DlgHeroGradeUpConfirm") == (lv > 10), 0);
            }
            Engine.Release(D + "btnuplevel");
            // Kept so the tip after confirming can be checked against the same rank change.
            string rank = T("DlgHeroGradeUpConfirm/rank");
            Assert.Equal("<color=#3fa0ff>上品</color> → <color=#c05cff>极品</color>", rank);
            string cap = "上限：20 → <color=green>25</color>";
            Assert.Contains(cap, T("DlgHeroGradeUpConfirm/prop"));
            Assert.Contains("武魂 20/100", T("DlgHeroGradeUpConfirm/cost"));
            Click("DlgHeroGradeUpConfirm/btnok");
            Until(() => Shown("DlgHeroGradeUpTip"));
            Assert.Equal(rank, T("DlgHeroGradeUpTip/rank"));
            Assert.Contains(cap, T("DlgHeroGradeUpTip/prop"));
            // The id moves to rank 4 of group 2 (ids are group times 100 plus rank, as 102 follows
            // 101). The confirmed step lifts the level to 11, and 20 of the 100 soul is paid.
            Assert.Equal("204 11 80", H("h2").id + " " + H("h2").Level + " " + P.Profile.Soul);

            Click(D + "btnpre");
            Click(D + "btnpre");
            string[] props = { "level", "hp", "attack", "defend", "type", "agi", "str", "mag" };
            // All eight stat rows are read as one joined string, so a single wrong value shows the
            // whole row.
            Assert.Equal("12 2952 240 286 拳掌 84 170 101", string.Join(" ", Array.ConvertAll(props, p => T("heroprop/" + p + "/val"))));
            Assert.Equal("战斗力：2385 气海：10级（MAX） 2400/42000", T(D + "score") + " " + T(D + "skill_grade") + " " + T("costsilver/val"));

            // A tap: one level, a tip of the changes (the first tap's tip gone).
            Until(() => !Shown("TipBox"));
            Click(D + "btnuplevel");
            Until(() => T("heroprop/level/val") == "13");
            // Colour tags are stripped and newlines turned into spaces, so only the stat deltas
            // are compared.
            Assert.Equal("生命+79 攻击+7 防御+7 身法+3 筋骨+5 内力+2", Regex.Replace(T("TipBox/Msg"), "<[^>]+>", "").Replace('\n', ' '));

            Assert.Equal("俺这双拳头，专打不平事！ <color=grey>(点击分享)</color>", T(D + "txtslogan"));
            Click(D + "btnslogan");
            Click("OKCancelBox/btnOK");
            Until(() => Seen("分享成功！可在聊天中查看~"));

            Click(D + "btnTakeOff");
            Assert.Equal("是否卸下英雄的所有装备？", T("OKCancelBox/Msg"));
            Click("OKCancelBox/btnOK");
            // Defend drops to 206 only once the take-off reply has been applied.
            Until(() => T("heroprop/defend/val") == "206");
            Assert.False(Used("e4"));

            // Reset: 20 gems; level 1, the silver and hero exp of levels 2-13 back.
            Click(D + "btnReset");
            Click("OKCancelBox/btnOK");
            Until(() => T("heroprop/level/val") == "1");
            // Gem, silver and hero exp are read from the profile after the reset reply.
            Assert.Equal("980 55200 22600", P.Profile.Gem + " " + P.Profile.Money + " " + P.Profile.HeroExp);
        }
    }

    [Fact]
    public void HeroEquipmentPutsOnShowsTakesOffAndEnhances()
    {
        using (new TestGame())
        {
            OpenHero("camp1");
            Hero h1 = H("h1");
            // Empty slots dot for a free piece that fits: no helmet, e5 accessory.
            Assert.False(Shown("heroequip/e3/btn/redpoint"));
            Assert.True(Shown("heroequip/e4/btn/redpoint"));

            Click("heroequip/e4/btn");
            Assert.Equal("饰品：无 e5", T("DlgSelectEquip/txtCur") + " " + Kids("DlgSelectEquip/tfContainer"));
            Click("DlgSelectEquip/tfContainer/e5/Frame");
            // Waits on both the slot and the item's flag, so hero and stuff data agree before
            // going on.
            Until(() => h1.HasEquip(4) && Used("e5"));
            Click("heroequip/e3/btn");
            Assert.True(Shown("DlgSelectEquip/txtEmpty"));
            Click("DlgSelectEquip/btnclose");

            // Info of the worn weapon, replaced by the free one.
            Click("heroequip/e1/btn");
            Assert.Equal("<color=#ffffff>铁剑</color>", T("DlgEquipInfo/name"));
            Click("DlgEquipInfo/btnreplace");
            // The worn weapon is named on the left, and e3 is the only free weapon on offer.
            Assert.Equal("武器：铁剑 e3", T("DlgSelectEquip/txtCur") + " " + Kids("DlgSelectEquip/tfContainer"));
            Click("DlgSelectEquip/tfContainer/e3/Frame");
            Until(() => T("heroprop/attack/val") == "238");
            Assert.False(Used("e1"));

            Click("heroequip/e2/btn");
            Click("DlgEquipInfo/btntakeoff");
            Until(() => !h1.HasEquip(2));
            Click("heroequip/e2/btn");
            // The armour just taken off is free again, so it is listed beside e6.
            Assert.Equal("e6 e2", Kids("DlgSelectEquip/tfContainer"));
            Click("DlgSelectEquip/btnclose");

            // Enhance fills the step (150 exp for 150 silver): level 1 of rank 3's 4.
            Click("heroequip/e1/btn");
            Click("DlgEquipInfo/btnupgrade");
            // A step's cost is 50*r*g: rank 3, step 1 gives 150, and rank 3 has 4 steps.
            Assert.Equal("强化等级：0/4 0/150 消耗银两：150/50000", T("EnhanceDlg/level") + " " + T("EnhanceDlg/txtexp") + " " + T("EnhanceDlg/cost"));
            Click("EnhanceDlg/btnenhance");
            Until(() => T("EnhanceDlg/level") == "强化等级：1/4");
            // The next step costs 50*3*2 = 300, and silver falls from 50000 to 49850.
            Assert.Equal("0/300 49850 246", T("EnhanceDlg/txtexp") + " " + P.Profile.Money + " " + T("heroprop/attack/val"));
        }
    }

    [Fact]
    public void HeroSkillsSetShowTakeOffSwapAndComboOdds()
    {
        using (new TestGame())
        {
            OpenHero("camp1");
            Hero h1 = H("h1");
            // Odds: first skill's share of the two qi costs, times 1 (slots 1-2) or 0.8 (2-3).
            Assert.Equal("50.00% 0.00%", Combos());
            Assert.True(Shown("heroskill/s3/btn/redpoint"));

            Click("heroskill/s1/btn");
            Assert.Equal("<color=#4fd34f>连环三击</color> 武功等级：2", T("DlgSkillInfo/name") + " " + T("DlgSkillInfo/level"));
            Assert.False(Shown("DlgSkillInfo/btntakeoff"));
            Click("DlgSkillInfo/btnclose");

            // Free type-1 skills not on the hero, higher rank first.
            Click("heroskill/s3/btn");
            Assert.Equal("s7 s4", Kids("DlgSelectSkill/tfContainer"));
            Click("DlgSelectSkill/tfContainer/s7/frame");
            Until(() => Combos() == "50.00% 34.29%");
            Assert.False(Shown("heroskill/s3/btn/redpoint"));

            // Dragging slot 2 onto slot 3 swaps their skills, and both odds are recomputed from
            // the new pairs.
            Assert.True(Engine.Drag("heroskill/s2", "heroskill/s3"));
            Until(() => Combos() == "42.86% 45.71%");
            Assert.Equal("s7 s3", h1.S2 + " " + h1.S3);

            Click("heroskill/s3/btn");
            Assert.Equal("<color=#3fa0ff>惊雷剑</color>", T("DlgSkillInfo/name"));
            Click("DlgSkillInfo/btntakeoff");
            Until(() => Combos() == "42.86% 0.00%");
            // Taking off a skill frees it in SkillMgr as well as emptying the slot.
            Assert.False(((Skill)P.SkillMgr.Query("s3")).Used);
        }
    }

    [Fact]
    public void SkillListDotsUnseenSkillsUntilOpened()
    {
        using (new TestGame())
        {
            Click("MainDlg/btnmenpai");
            Click("DlgMenpai/SkillBtn");
            // Own skills left out; category up, then rank down.
            Assert.Equal("s7 s3 s4 s9 s6 s5", Kids("SkillListDlg/tfContainer"));
            Assert.False(Shown("DlgMenpai/SkillBtn/redpoint"));

            // A pushed new skill (group 27: category 0, rank 5).
            Dbase s10 = new Dbase { { "token", "s10" }, { "gid", 27L }, { "priv", false }, { "htoken", "" } };
            // The refresh adds s10 under the skillP key as if the server had pushed it.
            PlayerMgr.Instance.ApplyRefresh(new List<object> { new Dbase { { "rKey", "skillP" }, { "rInfo", new Dbase { { "s10", s10 } } } } }, false);
            Assert.True(Shown("DlgMenpai/SkillBtn/redpoint"));
            Click("DlgMenpai/SkillBtn");
            // s10 sorts first (category 0) and carries a star until opened.
            Assert.Equal("s10* s7 s3 s4 s9 s6 s5", Kids("SkillListDlg/tfContainer"));

            Click("SkillListDlg/tfContainer/SkillItem/frame");
            Assert.Equal("<color=#ff9b2f>镜花水月</color> 武功等级：1", T("DlgSkillInfo/name") + " " + T("DlgSkillInfo/level"));
            // Opening its info marks s10 as seen, so the star goes.
            Assert.Equal("s10 s7 s3 s4 s9 s6 s5", Kids("SkillListDlg/tfContainer"));
        }
    }

    [Fact]
    public void QuickRankUpRanksCheckedEntries()
    {
        using (new TestGame(editSave: s => s.Query<Dbase>("playerP")["mstage"] = 4L))
        {
            Click("MainDlg/btnmenpai");
            Click("DlgMenpai/UpgradeBtn");
            // h3 (rank 1, needs 1) takes h4, the same hero; no other hero has its materials.
            Assert.Equal("RankUpFastItem", Kids("HeroRankUpDlg/tfContainer"));
            // MainPt holds the hero ranked up, SubLst the material and RstPt the result's level.
            Assert.Equal("h3 h4 5级", Kids("MainPt") + " " + Kids("SubLst") + " " + T("RstPt/HeroItem/level"));

            // The entry starts checked. This first tap unchecks it, so OK finds nothing selected;
            // the second tap checks it again.
            Click("RankUpFastItem/CheckBtn");
            Click("HeroRankUpDlg/btnok");
            Assert.True(Seen("请选择要进阶的英雄"));
            Click("RankUpFastItem/CheckBtn");
            Click("HeroRankUpDlg/btnok");
            Until(() => Shown("HeroRankUpDlg/txtEmpty"));
            // h3 becomes 402 and keeps level 5, and h4 is consumed, leaving 4 heroes.
            Assert.Equal("402 5 4", H("h3").id + " " + H("h3").Level + " " + P.HeroMgr.Count);
            Assert.True(Seen("进阶成功"));
        }
    }

    [Fact]
    public void RedDotsFollowSkillThenEquipmentRulesOnTheFirstThree()
    {
        // Free: skills s7 (type 1), s9 (type 2), helmet e7. h1 fills slot 3 with s4, h2 wears a
        // helmet; h3 ties h2 on level 6 with a lower rank.
        Action<Dbase> edit = s =>
        {
            s.Query<Dbase>("skillP").Remove("s5");
            Dbase stuff = s.Query<Dbase>("stuffP");
            stuff.Remove("e3");
            stuff.Remove("e5");
            stuff.Remove("e6");
            stuff["e7"] = new Dbase { { "token", "e7" }, { "id", 6033L }, { "count", 1L }, { "htoken", "" } };
            // e8 is marked as worn by h2 here and placed in h2's slot 3 below, so both records
            // agree.
            stuff["e8"] = new Dbase { { "token", "e8" }, { "id", 6033L }, { "count", 1L }, { "htoken", "h2" } };
            Dbase heroes = s.Query<Dbase>("heroP");
            heroes.Query<Dbase>("h2")["equip"] = new Dbase { { "3", "e8" } };
            heroes.Query<Dbase>("h1")["s3"] = "s4";
            // s4 points back at h1, matching h1's slot 3.
            s.Query<Dbase>("skillP").Query<Dbase>("s4")["htoken"] = "h1";
            heroes.Query<Dbase>("h3")["level"] = 6L;
        };
        using (new TestGame(editSave: edit))
        {
            Click("MainDlg/btnhero");
            // h5 by its free skill, h1 by the free helmet, h2 by neither; h3 is fourth.
            Assert.Equal("h5* h1* h2 h3 h4", Heroes());
            // h1 takes off its armour: h2 dots for it on the same push.
            Click("DlgHeroList/goList/tsContent/HeroItem#2/frame");
            Click("heroequip/e2/btn");
            Click("DlgEquipInfo/btntakeoff");
            Until(() => !Used("e2"));
            // The armour freed by h1 now gives h2 a dot in the same refresh.
            Assert.Equal("h5* h1* h2* h3 h4", Heroes());

            OpenHero("camp1");
            // h1's empty helmet slot dots for the free e7. The accessory slot has no dot because
            // e5 was removed from the save.
            Assert.True(Shown("heroequip/e3/btn/redpoint"));
            Assert.False(Shown("heroequip/e4/btn/redpoint"));
            // h3: slot 2 dots for s7; slot 3 waits for slot 2.
            OpenHero("camp4");
            Assert.True(Shown("heroskill/s2/btn/redpoint"));
            Assert.False(Shown("heroskill/s3/btn/redpoint"));
        }
    }

    [Fact]
    public void HeroInfoShowsCapsCostsAndRefusals()
    {
        Action<Dbase> edit = s =>
        {
            // Only 10 gems and 100 silver, so the reset and the level-up below are refused.
            s.Query<Dbase>("playerP")["gem"] = 10L;
            s.Query<Dbase>("playerP")["money"] = 100L;
            s.Query<Dbase>("heroP").Query<Dbase>("h3")["level"] = 10L;
            s.Query<Dbase>("heroP").Query<Dbase>("h5")["level"] = 30L;
        };
        using (new TestGame(editSave: edit))
        {
            // Order h5 (30), h1 and h3 (10, h1 ranks higher), h2, h4.
            OpenHero("all");
            // h5 at level 30 is at its cap, so the cost row is hidden and the button is disabled.
            Assert.Equal("已达等级上限", T(D + "txtUpLevel"));
            Assert.False(Shown(D + "cost"));
            Assert.Contains("interactable=false", Engine.Dump(D + "btnuplevel"));

            Click(D + "btnnext");
            // Silver the player lacks is shown in red: 100 against 2000 needed.
            Assert.Equal("2000/<color=red>100</color> 1000/20000 20/100", T("costsilver/val") + " " + T("costexp/val") + " " + T("costdust/val"));
            Click(D + "btnnext");
            Assert.Equal("进阶英雄提升等级上限", T(D + "txtUpLevel"));

            // h2: no dust row; the server refuses the silver it lacks.
            Click(D + "btnnext");
            Assert.False(Shown("costdust"));
            Click(D + "btnuplevel");
            Until(() => Shown("OKBox"));
            Assert.Equal("银两不足", T("OKBox/Msg"));
            // The refusal leaves the level as it was.
            Assert.Equal(6, H("h2").Level);

            Click(D + "btnReset");
            // Checked straight after the tap, with no wait for a reply.
            Assert.True(Seen("元宝不足，需要 20 元宝"));
            Click(D + "btnslogan");
            // The slogan button only changes the text here and opens no confirm box.
            Assert.Equal("品阶不足，无法参悟", T(D + "txtslogan"));
            Assert.False(Shown("OKCancelBox"));
        }
    }
}
