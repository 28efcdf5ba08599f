using Swift.Lib;
using Swift.Cmd;
using UnityEngine;

namespace Net_Message
{
    /// <summary>
    /// Brings up the network object and the handlers of the server's pushes: 2 player data refresh
    /// {"refresh": [{rKey, rInfo}, ...], "full": bool} applied through PlayerMgr, and 3 chat message
    /// {"msg": {...}} handed to ChatMgr.OnChatPush. Handlers run on the main loop.
    /// </summary>
    public class MsgManager
    {
        public static readonly MsgManager Instance = new MsgManager();

        public void Start(string playerId)
        {
            if (NetworkBehaviour.Instance == null)
                new GameObject("NetworkBehaviour").AddComponent<NetworkBehaviour>();
            MessageDispatcher.Register(2, OnRefresh);
            MessageDispatcher.Register(3, (Dbase args) => ChatMgr.Instance.OnChatPush(args));
            LogHelper.Log("network ready, player " + playerId);
        }

        void OnRefresh(Dbase args)
        {
            object full;
            args.TryGetValue("full", out full);
            PlayerMgr.Instance.ApplyRefresh(args.QueryList<object>("refresh"), full is bool && (bool)full);
        }
    }
}
