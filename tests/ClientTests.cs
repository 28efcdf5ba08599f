using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Swift.Common;
using Swift.Lib;
using DraroTia;
using DraroTia.Business;
using Xunit;

/// <summary>
/// Start, login and the main screen, through StartUp, DlgLogin, DlgMgr and the
/// data the server stand-in pushes.
/// </summary>
public class ClientTests
{
    [Fact]
    public void StartSetsUpManagersAndShowsLogin()
    {
        using (new TestGame(withServer: false, login: false))
        {
            Assert.True(StartUp.Instance.IsStart);
            Assert.True(NetworkBehaviour.Instance != null);
            Assert.True(TestGame.Shown("DlgLogin/btnLogin"));
            Assert.NotNull(ABResMgr.LoadMainAsset<GameObject>("HeroItem"));

            // Destroyed, the network object stops listening to the connections' events.
            UnityEngine.Object.Destroy(NetworkBehaviour.Instance.gameObject);
            Engine.Step();
            foreach (string evt in new[] { "OnConnectionLost", "OnMsgArrived", "OnResponseArrived" })
                Assert.Null(typeof(RpcConnection).GetField(evt, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        }
    }

    [Fact]
    public void LoginShowsMainScreenWithSavedPlayer()
    {
        using (TestGame g = new TestGame())
        {
            Dbase profile = Dbase.FromJson(File.ReadAllText(g.SavePath)).Query<Dbase>("playerP");
            Assert.False(TestGame.Shown("DlgLogin"));
            Assert.Equal(profile.QueryString("name"), TestGame.Text("MainDlg/topbar/name"));
            Assert.Equal("1001", PlayerMgr.Instance.LoginData.QueryString("account"));
            Assert.Equal("1001", ProjectS.Game.Player.Instance.PlayerID);
            // The login is reported to analytics with the player's name.
            Assert.Contains("SetAccountName 1001 " + profile.QueryString("name"), TalkingDataGA.Calls);
        }
    }

    [Fact]
    public void LoginWithoutServerShowsErrorTip()
    {
        using (new TestGame(withServer: false, login: false))
        {
            Engine.Click("DlgLogin/btnLogin");
            Assert.True(TestGame.StepUntil(() => TestGame.Shown("TipBox")));
            Assert.StartsWith("连接服务器失败", TestGame.Text("TipBox/Msg"));
            Assert.True(TestGame.Shown("DlgLogin"));
            // A request on a client with no connection is not sent; it times out.
            NetworkBehaviour.Instance.SendAsyn(new RpcClient(), 1, new Dbase(), r => { });
            Engine.Wait(2.5f);
            Assert.False(TestGame.Shown("TipBox"));
        }
    }

    [Fact]
    public void MainScreenShowsProfileDotsTipsAndTabs()
    {
        using (TestGame g = new TestGame())
        {
            PlayerData pd = PlayerMgr.Instance.Player;
            Dbase profile = Dbase.FromJson(File.ReadAllText(g.SavePath)).Query<Dbase>("playerP");
            Assert.Equal(profile.QueryString("money"), TestGame.Text("silver"));
            Assert.Equal(profile.QueryString("gem"), TestGame.Text("diamond"));
            Assert.Equal(profile.QueryString("soul"), TestGame.Text("soul"));
            int sub;
            Assert.Equal(bnCommonHelper.SectLevelCalc(profile.QueryInt("sectExp"), out sub) + "级", TestGame.Text("MainDlg/topbar/level"));

            // The save registered days ago with only day 1 signed, and has finished tasks (state 1);
            // marking the sect features read clears the sect dot.
            Assert.True(TestGame.Shown("btnSign/redpoint"));
            Assert.True(TestGame.Shown("btntask/redpoint"));
            int stage = pd.Profile.MainStage;
            Assert.Equal(stage >= GlobalConst.WineShopUnlock || stage >= GlobalConst.MarketUnlock || stage >= GlobalConst.UpgradeUnlock,
                TestGame.Shown("btnmenpai/redpoint"));
            foreach (string key in new[] { "wineKnown", "marketKnown", "upgradeKnown" })
                RedPointMgr.Instance.SetKnown(key);
            Assert.False(TestGame.Shown("btnmenpai/redpoint"));

            // A pushed profile change redraws the currency.
            Dbase gem = new Dbase { { "rKey", "playerP" }, { "rInfo", new Dbase { { "gem", 7L } } } };
            PlayerMgr.Instance.ApplyRefresh(new List<object> { gem }, false);
            Assert.Equal("7", TestGame.Text("diamond"));

            Assert.True(Engine.Click("diamondbg"));
            Assert.Contains(Game.Config.ConfigMgr.Instance.GetLootTypeInfo((int)Pb.ELootDef.ELTD_GEM).name, Engine.Dump("TipDlg"));

            // Each tab shows its panel alone; chat hides the top bar, hero and chat the right bar.
            Assert.True(TestGame.Shown("ChallengeDlg"));
            Assert.True(Engine.Click("MainDlg/btnchat"));
            Assert.True(TestGame.Shown("ChatDlg"));
            Assert.False(TestGame.Shown("ChallengeDlg"));
            Assert.False(TestGame.Shown("MainDlg/topbar"));
            Assert.True(Engine.Click("MainDlg/btnhero"));
            Assert.True(TestGame.Shown("DlgHeroList"));
            Assert.False(TestGame.Shown("ChatDlg"));
            Assert.True(TestGame.Shown("MainDlg/topbar"));
            Assert.False(TestGame.Shown("MainDlg/rightbar"));
        }
    }
}
