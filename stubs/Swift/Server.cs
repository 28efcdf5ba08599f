// Part of the replacement for the studio's Swift framework: request callbacks, reply checks and the listening side.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Swift.Common;
using Swift.Lib;

namespace Swift.Server
{
    public delegate void RpcRequestCallback(Dbase response);

    // The "errType" of a reply; anything but Success is a failure.
    public enum RpcRequestErrType
    {
        Success = 0,
        Timeout = 1,
        // Refused by the server's rules; the reply's "desc" says why.
        Failed = 2,
    }

    public static class RpcResponseUtil
    {
        // Every failure has a non-zero errType, so both checks are the same test.
        public static bool IsSuccess(Dbase res)
        {
            return res != null && res.QueryInt("errType") == (int)RpcRequestErrType.Success;
        }

        public static bool IsSuccessAll(Dbase res)
        {
            return IsSuccess(res);
        }

        // The reply's "desc", or a text for its errType.
        public static string Desc(Dbase res)
        {
            string desc = res == null ? null : res.QueryString("desc");
            if (!string.IsNullOrEmpty(desc))
                return desc;
            if (IsSuccess(res))
                return string.Empty;
            return res != null && res.QueryInt("errType") == (int)RpcRequestErrType.Timeout ? "请求超时" : "请求失败";
        }
    }

    // Listens for clients; every arriving frame goes to OnRequest on that connection's reader
    // thread. Answer with conn.Reply(cookie, ...) and send pushes with conn.Push(id, ...).
    public class RpcServer
    {
        public delegate void RequestHandler(RpcConnection conn, ushort id, int cookie, Dbase args);

        public event RequestHandler OnRequest;

        readonly TcpListener listener;
        readonly List<RpcConnection> conns = new List<RpcConnection>();

        public RpcServer(string host, int port)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(host, out ip))
                ip = Dns.GetHostAddresses(host)[0];
            listener = new TcpListener(ip, port);
        }

        public void Start()
        {
            listener.Start();
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Name = "RpcServer";
            accept.Start();
        }

        // Stops listening and closes every open connection.
        public void Stop()
        {
            listener.Stop();
            List<RpcConnection> all;
            lock (conns)
                all = new List<RpcConnection>(conns);
            foreach (RpcConnection c in all)
                c.Dispose("server stopped");
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    RpcConnection conn = new RpcConnection(listener.AcceptTcpClient(), this);
                    lock (conns)
                        conns.Add(conn);
                    conn.CanReceive = true;
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // Stop() ends the wait for the next client.
            }
        }

        internal void Dispatch(RpcConnection conn, ushort id, int cookie, Dbase args)
        {
            RequestHandler h = OnRequest;
            if (h != null)
                h(conn, id, cookie, args);
        }

        internal void Forget(RpcConnection conn)
        {
            lock (conns)
                conns.Remove(conn);
        }
    }
}
