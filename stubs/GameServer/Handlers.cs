// Stand-in for the game and login server (the real one can't be had): one short handler per
// request the client sends, each with the args it sends and the reply keys it reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Swift;
using Swift.Common;
using Swift.Lib;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Packet.Misc;

namespace GameServer
{
    public partial class Server
    {
        // The gem price of a hero reset, as DlgHeroInfo checks it.
        const int ResetHeroGem = 20;

        void Register()
        {
            handlers[(int)RpcCmd.Login] = Login;
            handlers[(int)RpcCmd.AccountReset] = AccountReset;
            handlers[3100] = UpLevel;
            handlers[3102] = SetEquip;
            handlers[3103] = SetSkill;
            handlers[3104] = TakeOffSkill;
            handlers[3105] = TakeOffEquip;
            handlers[3106] = TakeOffAllEquip;
            handlers[3107] = ResetHero;
            handlers[3108] = SwapSkills;
            handlers[3109] = ShareSlogan;
            handlers[(int)RpcCmd.RankUp] = RankUp;
            handlers[(int)RpcCmd.EnhanceEquip] = Enhance;
            handlers[3350] = (c, a) => UseItem(a, false);
            handlers[3351] = (c, a) => UseItem(a, true);
            handlers[3001] = Lottery;
            handlers[3500] = CollectIdle;
            handlers[(int)RpcCmd.RefreshShop] = RefreshShop;
            handlers[(int)RpcCmd.BuyShop] = BuyShop;
            handlers[(int)RpcCmd.Sign] = Sign;
            handlers[(int)RpcCmd.TaskReward] = TaskReward;
            handlers[(int)ERpc.RPC_INPUT_CDKEY_ASYNC] = Redeem;
            handlers[(int)RpcCmd.StageResult] = StageResult;
            handlers[(int)RpcCmd.ChatHistory] = (c, a) => new Dbase { { "msgs", chat } };
        }

        // {account, channel} → {ticket, guid}. Any account plays the one player; a profile left
        // empty by an account reset starts a new game here.
        Dbase Login(RpcConnection conn, Dbase args)
        {
            string account = args.QueryString("account");
            Need(!string.IsNullOrEmpty(account), "账号不能为空");
            PlayerProfile p = player.Profile;
            long now = TimeUtil.GetTime();
            p.Id = account;
            if (p.RegisterTime == 0)
            {
                p.Name = p.NickName = account;
                p.RegisterTime = now;
                p.AFKLastGetTime = now;
                p.TaskList = new int[ConfigMgr.Instance.GetTaskInfos().Max(t => t.id) + 1];
                p.Trial = 1;
            }
            if (!sessions.Contains(conn))
            {
                sessions.Add(conn);
            }
            return new Dbase { { "ticket", Guid.NewGuid().ToString("N") }, { "guid", account } };
        }

        // {account, channel}: an empty player (no profile fields, heroes, skills, items or shops).
        Dbase AccountReset(RpcConnection conn, Dbase args)
        {
            player = new PlayerData();
            return null;
        }

        // {token}: pays the next level's HeroGradeInfo costs; a level with a dust cost also ranks
        // the hero up when its group has a higher rank.
        Dbase UpLevel(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("token"));
            HeroGradeInfo next = ConfigMgr.Instance.GetHeroGradeInfo(h.Level + 1);
            Need(next != null && h.Level < ConfigHelper.GetHeroTotalMaxLevel(h.hInfo.group), "已达等级上限");
            Need(h.Level < ConfigMgr.Instance.GetRankInfo(h.Quality).grade_limit, "进阶英雄提升等级上限");
            Pay((int)Pb.ELootDef.ELTD_SILVER, next.cost_money, 6, next.cost_hero_exp, (int)Pb.ELootDef.ELTD_SOUL, next.cost_dust);
            h.UpLevel();
            if (next.cost_dust > 0 && ConfigHelper.GetNextHeroRank(h.hInfo.group, h.Quality) != 0)
            {
                h.Upgrade();
            }
            return null;
        }

        // {htoken, index, etoken}: a free piece for that slot (sub_type = index 1-4).
        Dbase SetEquip(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("htoken"));
            int index = args.QueryInt("index");
            Stuff st = GetStuff(args.QueryString("etoken"));
            Need(index >= 1 && index <= 4, "装备栏未解锁！");
            Need(st.stInfo.type == ItemTypeDefine.Equip && st.stInfo.sub_type == index, "装备部位不符");
            Need(!st.Used, "该装备已被穿戴");
            Stuff old = player.StuffMgr.Query(h.SetEquip(index, st.Token)) as Stuff;
            if (old != null)
            {
                old.htoken = string.Empty;
            }
            st.htoken = h.Token;
            return null;
        }

        // {token, index}
        Dbase TakeOffEquip(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("token"));
            int index = args.QueryInt("index");
            Need(h.HasEquip(index), "该部位没有装备");
            Stuff st = player.StuffMgr.Query(h.TakeOffEquip(index)) as Stuff;
            if (st != null)
            {
                st.htoken = string.Empty;
            }
            return null;
        }

        // {token}
        Dbase TakeOffAllEquip(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("token"));
            Need(h.HasEquips(), "没有可卸下的装备");
            h.ClearEquip();
            foreach (Stuff st in player.StuffMgr.Values)
            {
                st.htoken = st.htoken == h.Token ? string.Empty : st.htoken;
            }
            return null;
        }

        // {htoken, index, stoken}: a free skill that fits the hero's type into slot 2 or 3.
        Dbase SetSkill(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("htoken"));
            int index = args.QueryInt("index");
            Skill s = GetSkill(args.QueryString("stoken"));
            Need(index == 2 || index == 3, "自带技能无法替换！");
            Need(!s.priv && !s.Used, "该技能已被装备");
            Need(s.Info.category == SkillCategoryDefine.Any || s.Info.category == h.hInfo.type, "武学类型与英雄不符");
            Need(!bnCommonHelper.GetHeroSkillGidList(player, h).Contains(s.gid), "已装备同一门武学");
            Skill old = player.SkillMgr.Query(h.SetSkill(index, s.Token)) as Skill;
            if (old != null)
            {
                old.htoken = string.Empty;
            }
            s.htoken = h.Token;
            return null;
        }

        // {token, index}
        Dbase TakeOffSkill(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("token"));
            int index = args.QueryInt("index");
            Need(index == 2 || index == 3, "自带技能无法卸下！");
            Need(h.HasSkill(index), "该位置没有技能");
            Skill s = player.SkillMgr.Query(h.TakeOffSkill(index)) as Skill;
            if (s != null)
            {
                s.htoken = string.Empty;
            }
            return null;
        }

        // {token}: slots 2 and 3 trade places.
        Dbase SwapSkills(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("token"));
            Need(h.HasSkill(2) || h.HasSkill(3), "没有可交换的技能");
            h.SetSkill(3, h.SetSkill(2, h.S3));
            return null;
        }

        // {token}: plainest rule for a reset: back to level 1 with the silver and hero exp of its
        // levels refunded; rank, dust, equipment and skills stay.
        Dbase ResetHero(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("token"));
            Need(h.Level > 1, "英雄已是初始等级");
            Pay((int)Pb.ELootDef.ELTD_GEM, ResetHeroGem);
            for (int lv = 2; lv <= h.Level; lv++)
            {
                HeroGradeInfo g = ConfigMgr.Instance.GetHeroGradeInfo(lv);
                player.Profile.AddMoney(g.cost_money);
                player.Profile.AddHeroExp(g.cost_hero_exp);
            }
            h.Level = 1;
            return null;
        }

        // {token}: the hero's slogan goes to chat (push 3 to every session).
        Dbase ShareSlogan(RpcConnection conn, Dbase args)
        {
            Hero h = GetHero(args.QueryString("token"));
            Need(bnCommonHelper.CanReadSlogan(h.Quality), "品阶不足，无法参悟");
            Chat(string.Format("【{0}】{1}", h.hInfo.name, h.hInfo.dialogue));
            return null;
        }

        // {list: [{token, mats: "t1&t2"}]}: each hero ranks up, using up its rank's rankup_num
        // heroes of the same id.
        Dbase RankUp(RpcConnection conn, Dbase args)
        {
            List<Dbase> lst = args.QueryDbaseList("list");
            Need(lst != null && lst.Count > 0, "请选择要进阶的英雄");
            HashSet<string> used = new HashSet<string>();
            List<Hero> heroes = new List<Hero>();
            List<Hero> mats = new List<Hero>();
            foreach (Dbase e in lst)
            {
                Hero h = GetHero(e.QueryString("token"));
                Need(used.Add(h.Token), "英雄重复");
                Need(ConfigHelper.GetNextHeroRank(h.hInfo.group, h.Quality) != 0, "已达最高品阶");
                string[] tokens = (e.QueryString("mats") ?? string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries);
                int need = ConfigMgr.Instance.GetRankInfo(h.Quality).rankup_num;
                Need(need > 0 && tokens.Length == need, string.Format("需要{0}名同品阶的该英雄", need));
                foreach (string t in tokens)
                {
                    Hero m = GetHero(t);
                    Need(used.Add(m.Token) && m.id == h.id, "材料英雄不符");
                    mats.Add(m);
                }
                heroes.Add(h);
            }
            mats.ForEach(Release);
            heroes.ForEach(h => h.Upgrade());
            return null;
        }

        // {token}: fills the current enhance step, paying its missing exp in silver (DlgEnhance).
        Dbase Enhance(RpcConnection conn, Dbase args)
        {
            Stuff st = GetStuff(args.QueryString("token"));
            Need(st.stInfo.type == ItemTypeDefine.Equip, "只有装备可以强化");
            int left;
            int level = bnCommonHelper.EquipLevelCalc(st.stInfo.rank, st.Exp, out left);
            EquipEnhanceInfo next = null;
            foreach (EquipEnhanceInfo o in ConfigMgr.Instance.GetEquipEnhanceInfos().Values)
            {
                next = o.rank == st.stInfo.rank && o.grade == level + 1 ? o : next;
            }
            Need(next != null && level < ConfigMgr.Instance.GetRankInfo(st.stInfo.rank).enhance_limit, "已强化至最高等级");
            Pay((int)Pb.ELootDef.ELTD_SILVER, next.required - left);
            st.Exp += next.required - left;
            return null;
        }

        // {token} → {result, token}: one (or every) item of the stack, by its type.
        Dbase UseItem(Dbase args, bool all)
        {
            Stuff st = GetStuff(args.QueryString("token"));
            ItemInfo info = st.stInfo;
            Need(st.CanUse(), "数量不足");
            List<Dbase> result = new List<Dbase>();
            for (int n = all ? st.Count : 1; n > 0; n--)
            {
                if (info.type == ItemTypeDefine.RandomHero)
                {
                    // A random hero card gives one of its entries, each equally likely.
                    List<int[]> pool = new List<int[]>();
                    foreach (KeyValuePair<int, List<int[]>> kv in info.bonusDic)
                    {
                        kv.Value.ForEach(e => pool.Add(new int[] { kv.Key, e[0], e[1] }));
                    }
                    int[] pick = pool[RandomUtil.Instance.RandomRange(0, pool.Count)];
                    Merge(result, Give(pick[0], pick[1], pick[2]));
                }
                else if (info.type == ItemTypeDefine.TimeItem)
                {
                    Merge(result, GiveProducts(info.time * 60L / GlobalConst.AfkCycleTime));
                }
                else
                {
                    Merge(result, GiveAll(info.bonusDic));
                }
                st.Count -= 1;
            }
            if (st.Count <= 0)
            {
                player.StuffMgr.Remove(st.Index);
            }
            return new Dbase { { "result", result }, { "token", st.Token } };
        }

        // {type, times, costType} → {bonusLst}: type 0 the general pool, 1-4 the current camp pool;
        // each draw one active entry, each equally likely.
        Dbase Lottery(RpcConnection conn, Dbase args)
        {
            int type = args.QueryInt("type");
            int times = args.QueryInt("times");
            Need(type == 0 || type == player.Profile.LotteryType, "卡池已切换");
            Need(times == 1 || times == 10, "抽取次数错误");
            Need(args.QueryInt("costType") == (int)Pb.ELootDef.ELTD_GEM, "不支持的货币");
            List<LotteryCustomInfo> pool = ConfigMgr.Instance.GetLotteryCustomInfos(type);
            Need(pool.Count > 0, "卡池为空");
            int cost = type == 0 ? (times == 1 ? GlobalConst.LotteryCost : GlobalConst.LotteryTenCost)
                : (times == 1 ? GlobalConst.LotteryCampCost : GlobalConst.LotteryCampTenCost);
            Pay((int)Pb.ELootDef.ELTD_GEM, cost);
            List<Dbase> lst = new List<Dbase>();
            for (int i = 0; i < times; i++)
            {
                LotteryCustomInfo o = pool[RandomUtil.Instance.RandomRange(0, pool.Count)];
                lst.AddRange(Give(21, o.num, o.lootid));
            }
            return new Dbase { { "bonusLst", lst } };
        }

        // {} → {bonusLst}: the whole cycles since the last collection (up to AfkMaxTime), as AFKDlg shows.
        Dbase CollectIdle(RpcConnection conn, Dbase args)
        {
            long now = TimeUtil.GetTime();
            long pass = Math.Min((now - player.Profile.AFKLastGetTime) / 1000, GlobalConst.AfkMaxTime);
            List<Dbase> lst = GiveProducts(Math.Max(pass, 0) / GlobalConst.AfkCycleTime);
            Need(lst.Count > 0, "暂无挂机收益");
            player.Profile.AFKLastGetTime = now;
            return new Dbase { { "bonusLst", lst } };
        }

        // {type}: a paid refresh of the normal (1) or disband (2) shop.
        Dbase RefreshShop(RpcConnection conn, Dbase args)
        {
            int type = args.QueryInt("type");
            Need(type == (int)ShopType.Normal || type == (int)ShopType.Disband, "该集市无法刷新");
            Pay((int)Pb.ELootDef.ELTD_GEM, type == (int)ShopType.Normal ? GlobalConst.NormalShopRefresh : GlobalConst.DisbandShopRefresh);
            FillShop(type);
            return null;
        }

        // {type, index} → {bonusLst}
        Dbase BuyShop(RpcConnection conn, Dbase args)
        {
            int type = args.QueryInt("type");
            Need(type >= (int)ShopType.Basic && type <= (int)ShopType.Disband, "集市不存在");
            ShopData sd = player.GetShop(type).Query(args.QueryString("index")) as ShopData;
            Need(sd != null, "商品不存在");
            Need(!sd.SellOut, "该商品已售罄");
            Pay(sd.Info.cost_type, sd.Info.cost);
            sd.SellOut = true;
            return new Dbase { { "bonusLst", Give(22, sd.Info.num, sd.Info.goods) } };
        }

        // {day} → {bonusLst}: a day open by bnCommonHelper.HasSignReward's count and not yet claimed.
        Dbase Sign(RpcConnection conn, Dbase args)
        {
            int day = args.QueryInt("day");
            PlayerProfile p = player.Profile;
            SignInfo info = ConfigMgr.Instance.GetSignInfo(day);
            Need(info != null && day >= 1 && day <= 7, "签到日期错误");
            Need((p.Sign & (1 << day)) == 0, "今日奖励已领取");
            int days = TimeUtil.DaysBetweenTwoDateTime(TimeUtil.GetDateTime(p.RegisterTime), TimeUtil.GetTodayDate(), 0);
            Need(days + 1 >= day, "还未到领取时间");
            p.Sign |= 1 << day;
            return new Dbase { { "bonusLst", GiveAll(info.bonusDic) } };
        }

        // {id} → {bonusLst}: a finished task (state 1) becomes claimed (2).
        Dbase TaskReward(RpcConnection conn, Dbase args)
        {
            int id = args.QueryInt("id");
            TaskInfo info = ConfigMgr.Instance.GetTaskInfo(id);
            int state = player.Profile.GetTaskState(id);
            Need(info != null && state >= 0, "任务不存在");
            Need(state != 2, "奖励已领取");
            Need(state == 1, "任务未完成");
            player.Profile.SetTaskState(new List<int> { id }, 2);
            return new Dbase { { "bonusLst", GiveAll(info.bonusDic) } };
        }

        // {key} → {bonusLst}: a code held in the save, usable once.
        Dbase Redeem(RpcConnection conn, Dbase args)
        {
            Dbase code = codes.Query<Dbase>((args.QueryString("key") ?? string.Empty).Trim());
            Need(code != null, "密令无效");
            Need(!code.Query<bool>("used"), "该密令已使用");
            code["used"] = true;
            return new Dbase { { "bonusLst", GiveAll(ConfigHelper.ParseBonus(code.QueryString("bonus"))) } };
        }

        // {stage, win} → {bonusLst}: the next main or tower stage; a win advances to it and gives its rewards.
        Dbase StageResult(RpcConnection conn, Dbase args)
        {
            PlayerProfile p = player.Profile;
            StageInfo info = ConfigMgr.Instance.GetStageInfo(args.QueryInt("stage"));
            bool main = info != null && info.type == 1 && info.id == ConfigMgr.Instance.GetMainNextStage(p.MainStage);
            bool tower = info != null && info.type == 2 && info.id == ConfigMgr.Instance.GetTowerNextStage(p.TowerStage);
            Need(main || tower, "关卡未开启");
            List<Dbase> lst = new List<Dbase>();
            if (args.Query<bool>("win"))
            {
                if (main)
                {
                    p.MainStage = info.id;
                }
                else
                {
                    p.TowerStage = info.id;
                }
                lst = GiveAll(info.bonusDic);
            }
            return new Dbase { { "bonusLst", lst } };
        }
    }
}
