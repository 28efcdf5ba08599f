// Part of the replacement for the studio's Swift framework: the TCP connection (length-prefixed JSON frames) and the client connector.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Swift.Lib;
using Swift.Server;

namespace Swift.Common
{
    public delegate void ConnectedCallback(bool succ, RpcConnection conn, string errDesc);

    // A frame is a 4-byte big-endian length, then UTF-8 JSON {"id": msgId, "cookie": n, "args": {...}}.
    // A request carries its cookie, a reply echoes it, a push has cookie 0. Frames are read on a
    // background thread, which raises the events (client side) or calls the server's handler.
    public class RpcConnection
    {
        public delegate void ConnectionLostCallback(RpcConnection conn, bool passive, object desc);
        public delegate void MsgArrivedCallback(RpcConnection conn, int cookie, ushort msgID, Dbase args);
        public delegate void ResponseArrivedCallback(RpcConnection conn, int cookie, Dbase response);

        // Raised once per client connection: passive when the peer closed or an error broke it,
        // not passive when Dispose closed it.
        public static event ConnectionLostCallback OnConnectionLost;
        // A frame with cookie 0 (a push).
        public static event MsgArrivedCallback OnMsgArrived;
        // A frame with a cookie (the reply to a request).
        public static event ResponseArrivedCallback OnResponseArrived;

        readonly TcpClient tcp;
        readonly NetworkStream stream;
        readonly RpcServer server;
        readonly object sendLock = new object();
        readonly ManualResetEventSlim receiveGate = new ManualResetEventSlim(false);
        int maxSendLen = 4 << 20;
        int maxRecvLen = 4 << 20;
        int closed;
        string lastDisposeDesc;

        // server is null for a client connection.
        internal RpcConnection(TcpClient tcp, RpcServer server)
        {
            this.tcp = tcp;
            this.server = server;
            tcp.NoDelay = true;
            stream = tcp.GetStream();
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Name = "RpcConnection";
            reader.Start();
        }

        public bool IsConnected
        {
            get { return Volatile.Read(ref closed) == 0; }
        }

        // Nothing is read (so no frame nor loss is raised) until this is set; clearing it stops
        // reading before the next frame.
        public bool CanReceive
        {
            get { return receiveGate.IsSet; }
            set
            {
                if (value)
                    receiveGate.Set();
                else
                    receiveGate.Reset();
            }
        }

        public void SetMaxSendPktLen(int len)
        {
            maxSendLen = len;
        }

        public void SetMaxRecvPktLen(int len)
        {
            maxRecvLen = len;
        }

        // The flag is taken for the call form; every frame is written at once.
        public void SendMessage(ushort reqID, Dbase args, bool immediately)
        {
            Send(reqID, 0, args);
        }

        public void SendMessage(int cookie, ushort reqID, Dbase args, bool immediately)
        {
            Send(reqID, cookie, args);
        }

        public void Reply(int cookie, Dbase response)
        {
            Send(0, cookie, response);
        }

        public void Push(ushort msgID, Dbase args)
        {
            Send(msgID, 0, args);
        }

        public void Dispose(string desc)
        {
            Close(false, desc);
        }

        public string GetLastDisposeDesc()
        {
            return lastDisposeDesc;
        }

        // On a closed connection nothing is sent (a request then times out). A frame over the
        // send limit throws.
        void Send(ushort id, int cookie, Dbase args)
        {
            if (!IsConnected)
                return;
            Dbase frame = new Dbase();
            frame["id"] = id;
            frame["cookie"] = cookie;
            frame["args"] = args ?? new Dbase();
            byte[] body = Encoding.UTF8.GetBytes(frame.ToJson());
            if (body.Length > maxSendLen)
                throw new InvalidOperationException("packet of " + body.Length + " bytes is over the send limit " + maxSendLen);
            byte[] buf = new byte[body.Length + 4];
            buf[0] = (byte)(body.Length >> 24);
            buf[1] = (byte)(body.Length >> 16);
            buf[2] = (byte)(body.Length >> 8);
            buf[3] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, buf, 4, body.Length);
            try
            {
                lock (sendLock)
                    stream.Write(buf, 0, buf.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Close(true, e.Message);
            }
        }

        void ReadLoop()
        {
            string desc;
            try
            {
                while (true)
                {
                    receiveGate.Wait();
                    byte[] head = ReadBytes(4);
                    if (head == null)
                    {
                        desc = "connection closed by peer";
                        break;
                    }
                    int len = head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3];
                    if (len < 0 || len > maxRecvLen)
                    {
                        desc = "packet of " + len + " bytes is over the receive limit " + maxRecvLen;
                        break;
                    }
                    byte[] body = ReadBytes(len);
                    if (body == null)
                    {
                        desc = "connection closed by peer";
                        break;
                    }
                    Dbase frame = Dbase.FromJson(Encoding.UTF8.GetString(body));
                    if (!IsConnected)
                        return;
                    Dispatch(frame);
                }
            }
            catch (Exception e)
            {
                desc = e.Message;
                if (IsConnected && !(e is IOException || e is ObjectDisposedException))
                    Console.Error.WriteLine("RpcConnection: " + e);
            }
            Close(true, desc);
        }

        void Dispatch(Dbase frame)
        {
            ushort id = (ushort)frame.QueryInt("id");
            int cookie = frame.QueryInt("cookie");
            object a;
            frame.TryGetValue("args", out a);
            Dbase args = Dbase.Convert<Dbase>(a) ?? new Dbase();
            if (server != null)
            {
                server.Dispatch(this, id, cookie, args);
            }
            else if (cookie != 0)
            {
                ResponseArrivedCallback h = OnResponseArrived;
                if (h != null)
                    h(this, cookie, args);
            }
            else
            {
                MsgArrivedCallback h = OnMsgArrived;
                if (h != null)
                    h(this, cookie, id, args);
            }
        }

        // null when the peer closed the stream first.
        byte[] ReadBytes(int n)
        {
            byte[] buf = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = stream.Read(buf, got, n - got);
                if (r <= 0)
                    return null;
                got += r;
            }
            return buf;
        }

        void Close(bool passive, string desc)
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            lastDisposeDesc = desc;
            tcp.Close();
            // Lets a reader still waiting for CanReceive run into the closed stream and end.
            receiveGate.Set();
            if (server != null)
            {
                server.Forget(this);
                return;
            }
            ConnectionLostCallback h = OnConnectionLost;
            if (h != null)
                h(this, passive, desc);
        }
    }

    public class NetClient
    {
        readonly string host;
        readonly int port;

        public NetClient(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        // Connects on a background thread and calls cb(succ, conn, errDesc, state) there.
        public void ConnectAsyn(Action<bool, RpcConnection, string, object> cb, object state)
        {
            Task.Run(() =>
            {
                TcpClient tcp = new TcpClient();
                try
                {
                    tcp.Connect(host, port);
                }
                catch (Exception e)
                {
                    tcp.Dispose();
                    cb(false, null, e.Message, state);
                    return;
                }
                cb(true, new RpcConnection(tcp, null), null, state);
            });
        }
    }
}
