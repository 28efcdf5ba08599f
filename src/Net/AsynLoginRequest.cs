using System;
using Swift.Lib;
using Swift.Server;
using Swift.Common;

/// <summary>
/// One login: connects to the server, sends RpcCmd.Login with the player id; the server pushes the
/// player's data (applied by MsgManager's handler) before it answers. The outcome is kept here and
/// onEnd is called on the main loop.
/// </summary>
public class AsynLoginRequest
{
    // 0 running, 1 logged in, 2 failed.
    public int LoginResult;
    public string CurErrDesc;
    public string Account;
    public string Ticket;
    public string Guid;
    public string LSIp;
    public int LSPort;
    public RpcClient CurClient;

    readonly string playerId;
    readonly Action<AsynLoginRequest> onEnd;

    public AsynLoginRequest(string playerId, string ip, int port, Action<AsynLoginRequest> onEnd)
    {
        this.playerId = playerId;
        this.LSIp = ip;
        this.LSPort = port;
        this.onEnd = onEnd;
    }

    public void Start()
    {
        CurClient = new RpcClient();
        CurClient.TryToConnect(LSIp, LSPort, OnConnected);
    }

    void OnConnected(bool succ, RpcConnection conn, string errDesc)
    {
        if (!succ)
        {
            End(2, "连接服务器失败：" + errDesc);
            return;
        }
        Dbase args = new Dbase();
        args.Add("account", playerId);
        args.Add("channel", Global.Chanel);
        NetworkBehaviour.Instance.SendAsyn(CurClient, (ushort)RpcCmd.Login, args, OnLogin);
    }

    void OnLogin(Dbase res)
    {
        if (!RpcResponseUtil.IsSuccessAll(res) || PlayerMgr.Instance.Player == null)
        {
            string desc = RpcResponseUtil.Desc(res);
            End(2, "登录失败：" + desc);
            return;
        }
        Account = playerId;
        Ticket = res.QueryString("ticket");
        Guid = res.QueryString("guid");
        End(1, null);
    }

    void End(int result, string desc)
    {
        LoginResult = result;
        CurErrDesc = desc;
        if (result == 2)
            CurClient.Dispose(desc);
        onEnd(this);
    }
}
