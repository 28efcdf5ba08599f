using Swift.Lib;
using Swift.Server;

/// <summary>
/// The logged-in session: every request goes to the server on the login's client through
/// NetworkBehaviour, whose callback runs on the main loop with the reply or a timeout.
/// </summary>
public class GameSession
{
    public static GameSession Instance { get; private set; }

    readonly RpcClient client;

    public GameSession(RpcClient client)
    {
        this.client = client;
        Instance = this;
    }

    // wait: the callers' "answer expected" flag; every request here is answered through the
    // callback either way.
    public void SendAsyn(int reqId, Dbase args, RpcRequestCallback callback, bool wait = false)
    {
        NetworkBehaviour.Instance.SendAsyn(client, (ushort)reqId, args, callback);
    }
}
