// Stand-in for the game and login server (the real one can't be had): one player kept in a JSON
// save file, loaded into the project's own DraroTia.PlayerData; every request is applied with the
// project's model and config, the file is saved, the changed records are pushed, then it answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Swift;
using Swift.Common;
using Swift.Lib;
using Swift.Server;
using Game.Config;
using DraroTia;

namespace GameServer
{
    /// <summary>
    /// A request the rules refuse; its message goes back as the reply's "desc".
    /// </summary>
    public class Refused : Exception
    {
        public Refused(string desc) : base(desc)
        {
        }
    }

    public partial class Server
    {
        delegate Dbase Handler(RpcConnection conn, Dbase args);

        readonly string savePath;
        PlayerData player;
        // Saved beside the player's parts: redeem codes {key: {"bonus": "type,num,para;...", "used": bool}}
        // and the chat messages [{name, text, time}].
        readonly Dbase codes;
        readonly List<object> chat;
        readonly Dictionary<int, Handler> handlers = new Dictionary<int, Handler>();
        readonly List<RpcConnection> sessions = new List<RpcConnection>();
        readonly object sync = new object();
        RpcServer rpc;

        public Server(string savePath)
        {
            if (ConfigMgr.Instance == null)
            {
                ConfigMgr cfg = new ConfigMgr();
                cfg.Init();
                GlobalConst.LoadConstDb();
                ConfigMgr.Instance = cfg;
            }
            this.savePath = savePath;
            Dbase save = Dbase.FromJson(File.ReadAllText(savePath));
            player = PlayerData.Load(save);
            codes = save.Query<Dbase>("codes") ?? new Dbase();
            chat = save.QueryList<object>("chat") ?? new List<object>();
            Register();
        }

        public void Start(string host, int port)
        {
            IPAddress ip;
            if (host != "localhost" && (!IPAddress.TryParse(host, out ip) || !IPAddress.IsLoopback(ip)))
            {
                throw new ArgumentException("the server stand-in listens on loopback only, not " + host);
            }
            rpc = new RpcServer(host, port);
            rpc.OnRequest += OnRequest;
            rpc.Start();
        }

        public void Stop()
        {
            if (rpc != null)
            {
                rpc.Stop();
            }
        }

        void OnRequest(RpcConnection conn, ushort id, int cookie, Dbase args)
        {
            lock (sync)
            {
                Dictionary<string, string> before = Snapshot();
                Dbase reply;
                try
                {
                    Handler h;
                    if (!handlers.TryGetValue(id, out h))
                    {
                        throw new Refused("未知请求" + id);
                    }
                    Tick();
                    reply = h(conn, args) ?? new Dbase();
                    reply["errType"] = (int)RpcRequestErrType.Success;
                }
                catch (Exception e)
                {
                    if (!(e is Refused))
                    {
                        Console.Error.WriteLine("request " + id + ": " + e);
                    }
                    reply = new Dbase { { "errType", (int)RpcRequestErrType.Failed }, { "desc", e.Message } };
                }
                bool login = id == (int)RpcCmd.Login && RpcResponseUtil.IsSuccess(reply);
                // Codes and chat are saved too, so every success is written.
                List<Dbase> changed = Changes(before);
                if (changed.Count > 0 || RpcResponseUtil.IsSuccess(reply))
                {
                    Save();
                }
                // Login sends every part whole; any other request the records it changed, but for
                // an account reset, after which the client quits (a new game starts at the next login).
                List<Dbase> refresh = login ? player.GetRefreshDbs() : changed;
                if (refresh.Count > 0 && id != (int)RpcCmd.AccountReset)
                {
                    conn.Push(2, new Dbase { { "refresh", refresh }, { "full", login } });
                }
                conn.Reply(cookie, reply);
            }
        }

        void Save()
        {
            Dbase db = player.Save();
            db["codes"] = codes;
            db["chat"] = chat;
            string tmp = savePath + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(db, Formatting.Indented));
            File.Move(tmp, savePath, true);
        }

        // Every profile field and every entity as JSON, keyed "rKey/name".
        Dictionary<string, string> Snapshot()
        {
            Dictionary<string, string> snap = new Dictionary<string, string>();
            foreach (Dbase part in player.GetRefreshDbs())
            {
                foreach (KeyValuePair<string, object> kv in part.Query<Dbase>("rInfo"))
                {
                    snap[part.QueryString("rKey") + "/" + kv.Key] = JsonConvert.SerializeObject(kv.Value);
                }
            }
            return snap;
        }

        // The refresh records ({rKey, rInfo}) of the profile fields and entities that differ from
        // the snapshot, removed ones (null) included.
        List<Dbase> Changes(Dictionary<string, string> before)
        {
            List<Dbase> lst = new List<Dbase>();
            foreach (Dbase part in player.GetRefreshDbs())
            {
                string prefix = part.QueryString("rKey") + "/";
                Dbase info = new Dbase();
                foreach (string name in before.Keys)
                {
                    if (name.StartsWith(prefix))
                    {
                        info[name.Substring(prefix.Length)] = null;
                    }
                }
                foreach (KeyValuePair<string, object> kv in part.Query<Dbase>("rInfo"))
                {
                    string a;
                    if (before.TryGetValue(prefix + kv.Key, out a) && a == JsonConvert.SerializeObject(kv.Value))
                    {
                        info.Remove(kv.Key);
                    }
                    else
                    {
                        info[kv.Key] = kv.Value;
                    }
                }
                if (info.Count > 0)
                {
                    part["rInfo"] = info;
                    lst.Add(part);
                }
            }
            return lst;
        }

        // What the client counts down to, brought up to date before each request: shop goods at
        // 08:00 after their interval in days (as ShopDlg shows it), the camp pool a day after its switch.
        void Tick()
        {
            PlayerProfile p = player.Profile;
            long now = TimeUtil.GetTime();
            if (Due(p.LastMorningRefreshTime, GlobalConst.NormalShopTime))
            {
                FillShop((int)ShopType.Basic);
                FillShop((int)ShopType.Normal);
                p.LastMorningRefreshTime = now;
            }
            if (Due(p.LastMonthRefreshTime, GlobalConst.DisbandShopTime))
            {
                FillShop((int)ShopType.Disband);
                p.LastMonthRefreshTime = now;
            }
            if (p.LotteryType < 1 || p.LotteryType > 4 || p.LotterySwitchTime == 0)
            {
                p.LotteryType = 1;
                p.LotterySwitchTime = now;
            }
            while (now >= p.LotterySwitchTime + 86400 * 1000L)
            {
                p.LotteryType = p.LotteryType % 4 + 1;
                p.LotterySwitchTime += 86400 * 1000L;
            }
        }

        static bool Due(long last, int days)
        {
            DateTime t = TimeUtil.GetDateTime(last);
            DateTime next = t.Hour < 8 ? t.Date.AddHours(8) : t.Date.AddDays(days).AddHours(8);
            return DateTime.Now >= next;
        }

        // Plainest rule for a refresh: every good of the shop that the main stage has unlocked, none sold.
        void FillShop(int type)
        {
            Container shop = player.GetShop(type);
            foreach (Entity e in new List<Entity>(shop.Values))
            {
                shop.Remove(e.Index);
            }
            foreach (ShopInfo o in ConfigMgr.Instance.GetShopInfos(type))
            {
                if (o.stage <= player.Profile.MainStage)
                {
                    Dbase item = new Dbase { { "type", 22 }, { "num", o.num }, { "para", o.goods } };
                    shop.Create(o.id.ToString(), new Dbase { { "item", item }, { "so", false } });
                }
            }
        }

        static void Need(bool ok, string desc)
        {
            if (!ok)
            {
                throw new Refused(desc);
            }
        }

        // Pays costs given as (type, num) pairs, all or none, failing with CostMgr's message.
        void Pay(params int[] costs)
        {
            for (int i = 0; i < costs.Length; i += 2)
            {
                string msg = CostMgr.Instance.Check(player, costs[i], costs[i + 1]);
                Need(string.IsNullOrEmpty(msg), msg);
            }
            for (int i = 0; i < costs.Length; i += 2)
            {
                CostMgr.Instance.Cost(player, costs[i], costs[i + 1]);
            }
        }

        Hero GetHero(string token)
        {
            Hero h = player.HeroMgr.Query(token) as Hero;
            Need(h != null, "找不到英雄");
            return h;
        }

        Skill GetSkill(string token)
        {
            Skill s = player.SkillMgr.Query(token) as Skill;
            Need(s != null, "找不到技能");
            return s;
        }

        Stuff GetStuff(string token)
        {
            Stuff s = player.StuffMgr.Query(token) as Stuff;
            Need(s != null, "找不到物品");
            return s;
        }

        static string NewToken(Container c, string prefix)
        {
            for (int i = c.Count + 1; ; i++)
            {
                if (c.Query(prefix + i) == null)
                {
                    return prefix + i;
                }
            }
        }

        static Dbase Entry(int type, int num, int para, string token)
        {
            return new Dbase { { "type", type }, { "num", num }, { "para", para }, { "token", token } };
        }

        /// <summary>
        /// Gives one reward: a currency code (CostFunc.cs), 21 num heroes of id para, or 22 num items
        /// of id para (each piece of equipment its own entity, other items on one stack). Returns the
        /// entries the client shows, with the new hero's or stack's token.
        /// </summary>
        List<Dbase> Give(int type, int num, int para)
        {
            List<Dbase> lst = new List<Dbase>();
            ItemInfo item = type == 22 ? ConfigMgr.Instance.GetItemInfo(para) : null;
            Need(type != 21 || ConfigMgr.Instance.GetHeroInfo(para) != null, "未知英雄" + para);
            Need(type != 22 || item != null, "未知物品" + para);
            if (type == 21 || type == 22 && item.type == ItemTypeDefine.Equip)
            {
                for (int i = 0; i < num; i++)
                {
                    Container c = type == 21 ? (Container)player.HeroMgr : player.StuffMgr;
                    string token = NewToken(c, type == 21 ? "h" : "e");
                    if (type == 21)
                    {
                        ((Hero)c.Create(token, null)).id = para;
                    }
                    else
                    {
                        c.Create(token, new Dbase { { "id", para }, { "count", 1 } });
                    }
                    lst.Add(Entry(type, 1, para, token));
                }
                return lst;
            }
            if (type == 22)
            {
                Stuff st = null;
                foreach (Stuff o in player.StuffMgr.Values)
                {
                    st = o.id == para ? o : st;
                }
                st = st ?? (Stuff)player.StuffMgr.Create(NewToken(player.StuffMgr, "i"), new Dbase { { "id", para }, { "count", 0 } });
                st.Count += num;
                lst.Add(Entry(22, num, para, st.Token));
                return lst;
            }
            PlayerProfile p = player.Profile;
            Action<int>[] adds = { null, p.AddGem, p.AddFriendShip, p.AddMoney, p.AddPrestige, p.AddSectExp, p.AddHeroExp,
                p.AddSoul, p.AddDisbandCoin, p.AddGuildCoin, p.AddPuzzleCoin, p.AddPvpCoin };
            Need(type > 0 && type < adds.Length, "未知奖励类型" + type);
            adds[type](num);
            lst.Add(Entry(type, num, para, string.Empty));
            return lst;
        }

        // Every entry of a config bonus ({type: [{num, para}]}).
        List<Dbase> GiveAll(Dictionary<int, List<int[]>> bonus)
        {
            List<Dbase> lst = new List<Dbase>();
            foreach (KeyValuePair<int, List<int[]>> kv in bonus)
            {
                foreach (int[] e in kv.Value)
                {
                    lst.AddRange(Give(kv.Key, e[0], e[1]));
                }
            }
            return lst;
        }

        // The idle yields of so many cycles at the main stage (the last cleared, or the first before
        // any), as AFKDlg computes them.
        List<Dbase> GiveProducts(long cycles)
        {
            int stage = player.Profile.MainStage == 0 ? ConfigMgr.Instance.GetMainNextStage(0) : player.Profile.MainStage;
            StageInfo info = ConfigMgr.Instance.GetStageInfo(stage);
            List<Dbase> lst = new List<Dbase>();
            if (info == null)
            {
                return lst;
            }
            foreach (KeyValuePair<int, float> kv in info.ProductDic)
            {
                int val = (int)(kv.Value * cycles);
                if (val > 0)
                {
                    lst.AddRange(Give(kv.Key, val, 0));
                }
            }
            return lst;
        }

        // Adds entries to a list, summing those of the same type, item and stack.
        static void Merge(List<Dbase> into, List<Dbase> add)
        {
            foreach (Dbase e in add)
            {
                Dbase same = into.Find(x => x.QueryInt("type") == e.QueryInt("type") && x.QueryInt("para") == e.QueryInt("para")
                    && x.QueryString("token") == e.QueryString("token") && e.QueryInt("type") != 21);
                if (same == null)
                {
                    into.Add(e);
                }
                else
                {
                    same["num"] = same.QueryInt("num") + e.QueryInt("num");
                }
            }
        }

        // Frees what a hero holds before it goes: its equipment and skills, its own skill removed.
        void Release(Hero h)
        {
            foreach (Stuff st in player.StuffMgr.Values)
            {
                st.htoken = st.htoken == h.Token ? string.Empty : st.htoken;
            }
            foreach (Skill s in player.SkillMgr.GetSkillList())
            {
                s.htoken = s.htoken == h.Token ? string.Empty : s.htoken;
            }
            Skill own = player.SkillMgr.Query(h.S1) as Skill;
            if (own != null && own.priv)
            {
                player.SkillMgr.Remove(own.Index);
            }
            player.HeroMgr.Remove(h.Index);
        }

        void Chat(string text)
        {
            Dbase msg = new Dbase { { "name", player.Profile.Name }, { "text", text }, { "time", TimeUtil.GetTime() } };
            chat.Add(msg);
            if (chat.Count > 50)
            {
                chat.RemoveAt(0);
            }
            sessions.RemoveAll(c => !c.IsConnected);
            foreach (RpcConnection c in sessions)
            {
                c.Push(3, new Dbase { { "msg", msg } });
            }
        }
    }
}
