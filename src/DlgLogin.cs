/*
 * Login screen: the login button starts an AsynLoginRequest with the player ID and the configured
 * login address, and OnEndAsynLoginRequest handles the result. On success it copies the request's
 * credentials into PlayerMgr.LoginData, creates a GameSession from the request's client, hides
 * itself, shows the main dialog and initialises chat. The test button runs a local battle and
 * shows its report in battleDlg.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using Swift.Lib;
using DraroTia.Battle;

public class DlgLogin : MonoBehaviour
{

    public Button btnLogin;
    public InputField ipfMyID;
    public InputField ipfTempID;
    public Button btnTest;

    public BattleDlg battleDlg;

    private AsynLoginRequest loginReq;
    // Use this for initialization
    void Start()
    {
        btnLogin.onClick.AddListener(BtnLoginClick);
        this.btnTest.onClick.AddListener(OnTest);
    }

    void BtnLoginClick()
    {
        // A non-empty temp ID replaces the stored player ID before the request; if it is empty,
        // the existing ID is kept.
        if (!string.IsNullOrEmpty(this.ipfTempID.text))
        {
            ProjectS.Game.Player.Instance.PlayerID = this.ipfTempID.text;
        }

        // The request is kept in loginReq so the completion handler can tell whether it is still
        // the current one.
        this.loginReq = new AsynLoginRequest (ProjectS.Game.Player.Instance.PlayerID, Global.LoginIp, Global.LoginPort,
            (AsynLoginRequest req) => { OnEndAsynLoginRequest(req); });
        loginReq.Start ();
    }

    void OnEndAsynLoginRequest(AsynLoginRequest req)
    {
        // A completion from a request replaced by a later click is ignored.
        if (this.loginReq != req)
        {
            return;
        }

        int result = this.loginReq.LoginResult;

        // Only result 2 counts as failure, and every other value takes the success path; on
        // failure the request is dropped and the panel stays up for another try.
        if (result == 2)
        {            
            this.loginReq = null;
            MsgBoxMgr.Instance.ShowTipMessage(req.CurErrDesc);
        }
        else 
        {
            // log in succeeded.
            Dbase data = PlayerMgr.Instance.LoginData;

            // The credentials are saved into shared login data before the screen changes.
            data.Set("account", loginReq.Account);
            data.Set("ticket", loginReq.Ticket);
            data.Set("guid", loginReq.Guid);
            data.Set("lsIp", loginReq.LSIp);
            data.Set("lsPort", loginReq.LSPort);

            GameSession session = new GameSession(req.CurClient);

            gameObject.SetActive(false);
            Game.Statistics.TalkingDataHelper.Instance.UserLogin(ProjectS.Game.Player.Instance.PlayerID, PlayerMgr.Instance.Player.Profile.NickName, 0);
            DlgMgr.Instance.ShowDlg("MainDlg");
            ChatMgr.Instance.Init();
        }
    }

    void OnTest()
    {
        List<string> listAdd=new List<string>();
        listAdd.Add("1111");
        listAdd.Add("1411");
        listAdd.Add("1711");

        List<string> listDel=new List<string>();
        listDel.Add("1211");
        listDel.Add("1511");
        listDel.Add("1811");

        // Builds a battle for the player from fixed string lists and runs it to completion before
        // reading the report.
        DraroTia.Battle.Battle battle=BattleMgr.NewBattle(PlayerMgr.Instance.Player, listDel, listAdd, true, true);
        battle.RunBattle ();

        Dbase data=battle.report.GetData ();

        // The report goes to the ID field as a string and to battleDlg as data.
        ipfMyID.text = data.ToString ();
        battleDlg.gameObject.SetActive (true);
        battleDlg.SetData (data);
    }
}
