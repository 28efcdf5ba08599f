using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Swift.Server;

/// <summary>
/// 聊天管理: the messages of this session, from the history request and from the server's pushes
/// (push id 3, args {"msg": {name, text, time}}).
/// </summary>
public class ChatMgr : SingleInstance<ChatMgr>
{
    public List<Dbase> Msgs = new List<Dbase>();

    /// <summary>
    /// Raised whenever the list changes, so an open chat dialog can redraw.
    /// </summary>
    public event Action onMsgChanged;

    /// <summary>
    /// Called after each login: the previous account's messages are dropped.
    /// </summary>
    public void Init()
    {
        Msgs.Clear();
        Changed();
    }

    /// <summary>
    /// The history reply replaces the list with the server's recent messages ("msgs").
    /// </summary>
    public void GetOldMsg()
    {
        GameSession.Instance.SendAsyn((int)RpcCmd.ChatHistory, new Dbase(), (Dbase res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res)) return;
            Msgs = res.QueryDbaseList("msgs") ?? new List<Dbase>();
            Changed();
        });
    }

    public void OnChatPush(Dbase args)
    {
        Dbase msg = args["msg"] as Dbase;
        if (msg == null) return;
        Msgs.Add(msg);
        Changed();
    }

    private void Changed()
    {
        if (onMsgChanged != null) onMsgChanged();
    }
}
