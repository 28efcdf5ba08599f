/*
 * Wraps the RPC layer for Unity: static RpcConnection events are queued through
 * MainLooper.Instance.Execute, so handlers and request callbacks run on the main loop. Outgoing
 * requests are kept in requestDic under a cookie. Each leaves it once, either when a reply with
 * that cookie arrives or when LateUpdate finds its deadline passed and delivers a timeout
 * response. Incoming server messages go to MessageDispatcher. RpcClient holds one connection,
 * opens it through NetworkBehaviour.Instance.Connnect and filters the shared connection-lost event
 * down to its own connection.
 */
using System;
using System.Collections.Generic;

using Swift;
using Swift.Lib;
using Swift.Server;
using Swift.Common;
using Swift.Cmd;

//对RPC进行封装的网络类
public class NetworkBehaviour : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Last cookie handed out; 0 is never issued.
    /// </summary>
    private int reqCookieSeed = 0;

    public delegate void UpdateCallback ();
	/// <summary>
	/// Raised every LateUpdate, after the timeout sweep.
	/// </summary>
	public event UpdateCallback       OnUpdate;

	//事件：连接异常
	public event RpcConnection.ConnectionLostCallback OnConnectionLost;

    //请求参考
    public class RpcRequestInfo
    {
        public int              Cookie;
        public ushort           RequestId;                      //请求ID
        public Dbase            RequestArgs;                    //请求参数
        public RpcRequestCallback     Callback;       //响应回调
        /// <summary>
        /// Absolute TimeUtil.GetTime value in milliseconds after which the request times out.
        /// </summary>
        public long Deadline{ get; set; }                         //请求期限
    }

    //请求列表
    protected Dictionary<int, RpcRequestInfo>   requestDic;

    //单例
    public static NetworkBehaviour Instance { get; private set; }

    /// <summary>
    /// Subscribes to static RpcConnection events, and the last instance to wake becomes Instance;
    /// OnDestroy unsubscribes them.
    /// </summary>
    protected virtual void Awake()
    {   
        //---初始化消息处理函数---
        this.requestDic = new Dictionary<int, RpcRequestInfo>();
        RpcConnection.OnConnectionLost += this._OnConnectionLost;
        RpcConnection.OnMsgArrived += this._OnRpcRequest;
        RpcConnection.OnResponseArrived += this._OnRpcResponse;
        Instance = this;
    }

    protected virtual void OnDestroy()
    {
        RpcConnection.OnConnectionLost -= this._OnConnectionLost;
        RpcConnection.OnMsgArrived -= this._OnRpcRequest;
        RpcConnection.OnResponseArrived -= this._OnRpcResponse;
    }

	protected virtual void LateUpdate()
	{
        CheckRequestTimeout();
		if(OnUpdate != null)
		{
			OnUpdate();
		}
	}

    //连接服务器
    public void Connnect(	string host, 
                            int port,
							ConnectedCallback callback)
    {
        NetClient client = new NetClient(host, port);
        client.ConnectAsyn(this._OnClientConnected, callback);
    }

    //连接结果的回调
    void _OnClientConnected(bool succ, RpcConnection conn, string errCode, object state)
    {
        // The user callback, passed as the async state, runs on the main loop; on failure it gets
        // a null connection and the error code.
        MainLooper.Instance.Execute(
            () => {
                ConnectedCallback cb = (ConnectedCallback)state;
                if (cb != null)
                {
                    if (succ)
                        cb(true, conn, null);
                    else
                        cb(false, null, errCode);
                }
            }
            );
    }

    //连接异常
    void _OnConnectionLost(RpcConnection conn, bool passive, object desc)
    {
        MainLooper.Instance.Execute(
            () => {
                if (this.OnConnectionLost != null)
                    this.OnConnectionLost(conn, passive, desc);
            }
        );
    }

    void _OnRpcRequest(RpcConnection conn, int cookie, ushort msgID, Dbase args)
    {
        MainLooper.Instance.Execute(
            () =>
            {
                OnRpcRequest(conn, cookie, msgID, args);
            }
        );
    }
    void _OnRpcResponse(RpcConnection conn, int cookie, Dbase response)
    {
        MainLooper.Instance.Execute(
            () =>
            {
                OnRpcReply(conn, cookie, response);
            }
        );
    }

    //检查请求是否超时
    protected void CheckRequestTimeout()
    {
        if (this.requestDic == null ||this.requestDic.Count == 0)
            return;
        long now = TimeUtil.GetTime();
        // Expired cookies are collected first because RequestTimeout removes entries, and removing
        // from a Dictionary while enumerating it would throw.
        LinkedList<int> dels = null;
        foreach (KeyValuePair<int, RpcRequestInfo> pair in this.requestDic)
        {
            RpcRequestInfo info = pair.Value;
            // The comparison is strict, so a request still counts as pending in the exact
            // millisecond of its deadline.
            if (info.Deadline < now)
            {//超时了

                if (dels == null)
                    dels = new LinkedList<int>();
                dels.AddLast(pair.Key);
                
            }
        }
        if (dels != null)
        {//超时了
            foreach (int cookie in dels)
                this.RequestTimeout(cookie);            
        }
    }

    //发送异步请求
    public void SendAsyn(   RpcClient client,
                            ushort reqID,
                            Dbase args,
                            RpcRequestCallback callback,
                            long timeout = 4000)
    {
        RpcRequestInfo info = new RpcRequestInfo();
        info.RequestId = reqID;
        info.Callback = callback;
        info.RequestArgs = args;
        NetworkBehaviour nb = NetworkBehaviour.Instance;
        // The cookie comes from the singleton's seed, so every sender sharing it draws from one
        // sequence.
        int cookie = nb.BuildCookie();
        info.Cookie = cookie;
		// Without a client nothing is sent and the deadline is 1000 ms, so the callback gets a
		// timeout response about a second later. Otherwise the caller's timeout applies, 4000 ms
		// by default.
		if (client != null) {
			info.Deadline = TimeUtil.GetTime () + timeout;
		} else 
		{
			info.Deadline = TimeUtil.GetTime () + 1000;
		}
        // The entry is registered before sending, so a reply can always find it.
        this.requestDic.Add(cookie, info);
        if (client != null) {
			client.SendMessage(cookie, reqID, args);
		}
    }

    protected void RequestTimeout(int cookie)
    {
        RpcRequestInfo info = null;
        if (!this.requestDic.TryGetValue(cookie, out info))
            return; //内部数据错误
        //将超时的请求从容器中移除
        this.requestDic.Remove(cookie);
        // The entry is removed before the callback gets a new Dbase holding only errType =
        // Timeout, so a late reply finds nothing and is dropped.
        Dbase response = new Dbase();
        response["errType"] = (int)RpcRequestErrType.Timeout;
        info.Callback(response);
    }

    //收到请求的反馈
    private void OnRpcReply(RpcConnection conn,
                                   int cookie,
                                   Dbase response)
    {
        if (cookie == 0)
            return; //不是请求
        RpcRequestInfo info = null;
        // A reply whose request already timed out or was answered is dropped here.
        if (!this.requestDic.TryGetValue(cookie, out info))
            return;
        //将结果从容器中移除
        this.requestDic.Remove(cookie);
        info.Callback(response);
    }

    //收到请求
    private void OnRpcRequest(RpcConnection conn, int cookie,
                               ushort msgID,
                               Dbase args)
    {
        if (msgID == 1)
            return; //不是请求
        // Messages whose connection has already dropped are discarded.
        if (conn.IsConnected)
        {
            this.ProcessRpcRequest(conn, cookie, msgID, args);
        }
    }

    //执行消息
    protected virtual void ProcessRpcRequest(RpcConnection conn, int cookie, ushort msgID, Dbase args)
    {

        //通知消息处理接口派发
        MessageDispatcher.ProcessCommand(msgID, args);

    }

    //产生一个cookie
    public int BuildCookie()
    {
        this.reqCookieSeed++;
        // After int.MaxValue the unchecked increment wraps negative. Resetting to 1 keeps cookies
        // positive, so 0 stays free to mean "not a request" in OnRpcReply.
        if (this.reqCookieSeed < 1)
            this.reqCookieSeed = 1; //不能是小于1;
        return this.reqCookieSeed;
    }

    //断线事件隶属于rpcclient
}

public class RpcClient
{
    public RpcConnection Conn { get; protected set; }
    public event Action OnConectionLost;

    public string        LastDisposeDesc;
    public bool IsConnected
    {
        get
        {
            return this.Conn != null && this.Conn.IsConnected;
        }
    }

	/// <summary>
	/// Subscribes through NetworkBehaviour.Instance, so that instance must exist before an
	/// RpcClient is built; Dispose removes the subscription.
	/// </summary>
	public RpcClient()
	{ 
		NetworkBehaviour.Instance.OnConnectionLost += this.OnClientConnectionLost;
	}

	public void Dispose(string desc = null)
	{
		this.Dispose (true, desc);
	}

    public void Dispose(bool disposing, string desc)
    {
        // The connection's dispose description is copied before the reference is dropped. The
        // client's own lost listeners are cleared only if a connection existed.
        if (disposing && this.Conn != null)
        {
            this.Conn.Dispose (desc);
            this.LastDisposeDesc = this.Conn.GetLastDisposeDesc();
            this.Conn = null;
            this.OnConectionLost = null;
        }
		// Unsubscribes even when no connection was open.
		NetworkBehaviour.Instance.OnConnectionLost -= this.OnClientConnectionLost;
    }

	//GM 调用 单机用 直接调用Game服务器
	public void Post(ushort reqID, Dbase args)
	{
		if (this.Conn != null)
			this.Conn.SendMessage(reqID, args, true);
	}

    // Without a connection nothing is sent, and the request times out.
    public void SendMessage(int cookie, ushort reqID, Dbase args)
    {
        if (this.Conn != null)
            this.Conn.SendMessage(cookie, reqID, args, true);
    }

    public void SetMaxSendPktLen(int len)
    {
        if (this.Conn != null)
            this.Conn.SetMaxSendPktLen(len);
    }

    public void SetMaxRecvPktLen(int len)
    {
        if (this.Conn != null)
            this.Conn.SetMaxRecvPktLen(len);
    }

    public void TryToConnect(string host, int port, ConnectedCallback callback)
    {
        // Any previous connection is closed first, so one client never holds two.
        if (this.Conn != null)
        {
            this.Conn.Dispose(null);
            this.Conn = null;
        }
        NetworkBehaviour.Instance.Connnect(host, port,
            (bool _succ, RpcConnection conn, string _errDesc) =>
            {
                // Receiving is enabled only once the connection is stored. The caller's callback
                // runs on success and on failure alike.
                if (_succ)
                {
                    this.Conn =  conn;
                    this.Conn.CanReceive = true;
                }
                callback(_succ, conn, _errDesc);
            }
            );
    }

    private void OnClientConnectionLost(RpcConnection conn, bool passive, object desc)
    {
        // The lost event is shared by all clients, so each one ignores connections that are not
        // its own.
        if (this.Conn == null || this.Conn != conn)
            return;
        this.LastDisposeDesc = conn.GetLastDisposeDesc();
        // The description is recorded for every loss, but OnConectionLost fires only for passive
        // losses.
        if (!passive)
            return;
        if (this.OnConectionLost != null)
            this.OnConectionLost();
    }
}
