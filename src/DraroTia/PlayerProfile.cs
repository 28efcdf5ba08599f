/*
 * A player's profile is stored as named values in a Dbase, behind typed properties that each use a
 * short storage key. Currency balances change only through paired Add and Sub methods. The
 * abstract IProfile base provides a refresh key and builds a refresh payload containing that key
 * plus either a full read-only copy of the data or a chosen set of keys. Add methods ignore
 * amounts of zero or less and cap the balance at Int32.MaxValue when it wraps; Sub methods ignore
 * the same amounts and stop the balance at zero. Task states are kept in an int array indexed by
 * task id.
 */
using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// This is the base for profile-style data objects. Each subclass fixes RefreshKey, which
    /// labels the payloads GetRefreshDb builds.
    /// </summary>
    public abstract class IProfile : DataObject
    {
        public abstract string RefreshKey
        {
            get;
        }

        public IProfile(IDataDomain domain, Dbase db = null)
            : base(domain, null, db, true)
        {

        }

        /// <summary>
        /// Builds a Dbase holding rKey and rInfo. With no arguments, rInfo is the whole read-only
        /// Dbase. With keys, rInfo holds only those entries: GetRefreshDb("gem", "money") sends
        /// just the two balances. Arguments must be storage keys such as fShip, not property names
        /// such as FriendShip.
        /// </summary>
        public virtual Dbase GetRefreshDb(params string[] profileKeys)
        {
            Dbase db = new Dbase();
            db["rKey"] = RefreshKey;
            if (profileKeys.Length == 0)
            {                
                db["rInfo"] = GetReadOnlyDbase();
            }
            else
            {
                Dbase rDbase = new Dbase();
                for (int i = 0; i < profileKeys.Length; i++)
                {
                    // Values are read as Object so that any stored type can be copied into the
                    // payload.
                    rDbase[profileKeys[i]] = Get<Object>(profileKeys[i]);
                }

                db["rInfo"] = rDbase;
            }

            return db;
        }

        public void Clear()
        {
            // Empties the underlying Dbase, which removes every stored field in one call.
            GetDbase().Clear();
        }
    }




    public class PlayerProfile : IProfile
    {
        public PlayerProfile(DataDomain dataDomain, Dbase db = null) : base(dataDomain, db) { }
        public override string RefreshKey { get { return "playerP"; } }

        public override void Init()
        {            
            base.Init();
        }
        
        //昵称
        public string NickName
        {
            get
            {
                return Get<string>("nn");
            }
            set
            {
                Set<string>("nn", value);
            }            
        }

        //注册时间
        public long RegisterTime
        {
            get
            {
                return Get<long>("rt");
            }
            set
            {
                Set<long>("rt", value);
            }            
        }

        //存档版本
        public int Version
        {
            get
            {
                return Get<int>("version");
            }
            set
            {
                Set<int>("version", value);
            }
        }

        public int LastOnlineTime
        {
            get
            {
                return Get<int>("lont");
            }
            set
            {
                Set<int>("lont", value);
            }
        }

        public int LastOfflineTime
        {
            get
            {
                return Get<int>("lofft");
            }
            set
            {
                Set<int>("lofft", value);
            }
        }

        public string Id
        {
            get
            {
                return Get<string>("id");
            }
            set
            {
                Set<string>("id", value);
            }
        }        

        public string Name
        {
            get
            {
                return Get<string>("name");
            }
            set
            {
                Set<string>("name", value);
            }
        }
            
        public int LotteryType//当期招募类型
        {
            get { return Get<int>("lott");}
            set { Set<int>("lott",value);}
        }

        public int LotteryComTimes
        {
            get { return Get<int>("lotct");}
            set { Set<int>("lotct",value);}
        }

        public int LotteryProTimes
        {
            get { return Get<int>("lotpt"); }
            set { Set<int>("lotpt",value);}
        }

        public int LotteryUseTimes
        {
            get { return Get<int>("lotut");}
            set { Set<int>("lotut",value);}
        }

        public int LotteryFreeBonus
        {
            get { return Get<int>("lotfb");}
            set { Set<int>("lotfb",value);}
        }

        /// <summary>
        /// This is stored as a long, like the other stored times, while LastOnlineTime and
        /// LastOfflineTime are ints.
        /// </summary>
        public long LotterySwitchTime
        {
            get { return Get<long>("lotst");}
            set { Set<long>("lotst",value);}
        }
        
        public int MainStage
        {
            get { return Get<int>("mstage");}
            set { Set<int>("mstage", value);}
        }

        public int TowerStage
        {
            get { return Get<int>("tstage"); }
            set { Set<int>("tstage", value); }
        }

        public int Trial
        {
            get { return Get<int>("trial"); }
            set { Set<int>("trial", value); }
        }
        /// <summary>
        /// The balances from Gem through PvpCoin are, in this order, the ones the CostFunc handlers
        /// read for type codes 1 to 11.
        /// </summary>
        public int Gem
        {
            get { return Get<int>("gem"); }
            set { Set<int>("gem", value); }
        }
        public int FriendShip
        {
            get { return Get<int>("fShip"); }
            set { Set<int>("fShip", value); }
        }
        public int Money
        {
            get { return Get<int>("money"); }
            set { Set<int>("money", value); }
        }
        public int Prestige
        {
            get { return Get<int>("prestige"); }
            set { Set<int>("prestige", value); }
        }
        public int SectExp
        {
            get { return Get<int>("sectExp"); }
            set { Set<int>("sectExp", value); }
        }
        public int HeroExp
        {
            get { return Get<int>("heroExp"); }
            set { Set<int>("heroExp", value); }
        }
        public int Soul
        {
            get { return Get<int>("soul"); }
            set { Set<int>("soul", value); }
        }
        public int DisbandCoin
        {
            get { return Get<int>("dCoin"); }
            set { Set<int>("dCoin", value); }
        }
        public int GuildCoin
        {
            get { return Get<int>("gCoin"); }
            set { Set<int>("gCoin", value); }
        }
        public int PuzzleCoin
        {
            get { return Get<int>("puzCoin"); }
            set { Set<int>("puzCoin", value); }
        }
        public int PvpCoin
        {
            get { return Get<int>("pvpCoin"); }
            set { Set<int>("pvpCoin", value); }
        }

        //暂离游戏时时间(暂离系统)
        public long AFKLastGetTime
        {
            get { return Get<long>("afklgt"); }
            set { Set<long>("afklgt", value); }
        }

        /// <summary>
        /// The daily, morning and month refresh times are stored under ldrt, lmrt and lmonrt, and
        /// those are the keys GetRefreshDb expects.
        /// </summary>
        public long LastDailyRefreshTime
        {
            get { return Get<long>("ldrt"); }
            set { Set<long>("ldrt", value); }
        }

        public long LastMorningRefreshTime
        {
            get { return Get<long>("lmrt"); }
            set { Set<long>("lmrt", value); }
        }

        public long LastMonthRefreshTime
        {
            get { return Get<long>("lmonrt"); }
            set { Set<long>("lmonrt", value); }
        }        

        //暂离冷却时间优化  
        public long[] AFKLootCds
        {
            // Read with GetArray<long>, and written back as a whole long[].
            get { return GetArray<long>("afkcds"); }
            set { Set<long[]>("afkcds", value); }
        }

        public int Sign
        {
            get { return Get<int>("sign"); }
            set { Set<int>("sign", value); }
        }

        /// <summary>
        /// Task states indexed by task id. An entry value of 1 is what HasUnReceivedTask looks for.
        /// </summary>
        public int[] TaskList
        {
            get { return Get<int[]>("task"); }
            set { Set<int[]>("task", value); }
        }

        public bool DoneResearch
        {
            get { return Get<bool>("dr"); }
            set { Set<bool>("dr", value); }
        }


        /// <summary>
        /// Amounts of zero or less are ignored, so this cannot be used to deduct. In default
        /// unchecked int arithmetic, a sum past Int32.MaxValue wraps to a negative number, which is
        /// caught here and capped: Gem 2147483600 plus 100 ends at 2147483647.
        /// </summary>
        public void AddGem(int differ)
        {
            if (differ <= 0)
                return;

            Gem += differ;
            if (Gem < 0)
                Gem = Int32.MaxValue;
        }
        /// <summary>
        /// Amounts of zero or less are ignored. A deduction larger than the balance stops at 0: Gem
        /// 30 minus 50 leaves 0.
        /// </summary>
        public void SubGem(int differ)
        {
            if (differ <= 0)
                return;

            Gem -= differ;
            if (Gem < 0)
                Gem = 0;
        }

        /// <summary>
        /// The remaining Add and Sub pairs follow AddGem and SubGem exactly. Each reads its own
        /// property through Get and writes it back through Set.
        /// </summary>
        public void AddFriendShip(int differ)
        {
            if (differ <= 0)
                return;

            FriendShip += differ;
            if (FriendShip < 0)
                FriendShip = Int32.MaxValue;
        }

        public void SubFriendShip(int differ)
        {
            if (differ <= 0)
                return;

            FriendShip -= differ;
            if (FriendShip < 0)
                FriendShip = 0;
        }

        public void AddMoney(int differ)
        {
            if (differ <= 0)
                return;

            Money += differ;
            if (Money < 0)
                Money = Int32.MaxValue;
        }
        public void SubMoney(int differ)
        {
            if (differ <= 0)
                return;

            Money -= differ;
            if (Money < 0)
                Money = 0;
        }


        public void AddPrestige(int differ)
        {
            if (differ <= 0)
                return;

            Prestige += differ;
            if (Prestige < 0)
                Prestige = Int32.MaxValue;
        }

        public void SubPrestige(int differ)
        {
            if (differ <= 0)
                return;

            Prestige -= differ;
            if (Prestige < 0)
                Prestige = 0;
        }

        public void AddSectExp(int differ)
        {
            if (differ <= 0)
                return;

            SectExp += differ;
            if (SectExp < 0)
                SectExp = Int32.MaxValue;
        }
        public void SubSectExp(int differ)
        {
            if (differ <= 0)
                return;

            SectExp -= differ;
            if (SectExp < 0)
                SectExp = 0;
        }

        public void AddHeroExp(int differ)
        {
            if (differ <= 0)
                return;

            HeroExp += differ;
            if (HeroExp < 0)
                HeroExp = Int32.MaxValue;
        }
        public void SubHeroExp(int differ)
        {
            if (differ <= 0)
                return;

            HeroExp -= differ;
            if (HeroExp < 0)
                HeroExp = 0;
        }

        public void AddSoul(int differ)
        {
            if (differ <= 0)
                return;

            Soul += differ;
            if (Soul < 0)
                Soul = Int32.MaxValue;
        }
        public void SubSoul(int differ)
        {
            if (differ <= 0)
                return;

            Soul -= differ;
            if (Soul < 0)
                Soul = 0;
        }

        public void AddDisbandCoin(int differ)
        {
            if (differ <= 0)
                return;

            DisbandCoin += differ;
            if (DisbandCoin < 0)
                DisbandCoin = Int32.MaxValue;
        }
        public void SubDisbandCoin(int differ)
        {
            if (differ <= 0)
                return;

            DisbandCoin -= differ;
            if (DisbandCoin < 0)
                DisbandCoin = 0;
        }

        public void AddGuildCoin(int differ)
        {
            if (differ <= 0)
                return;

            GuildCoin += differ;
            if (GuildCoin < 0)
                GuildCoin = Int32.MaxValue;
        }
        public void SubGuildCoin(int differ)
        {
            if (differ <= 0)
                return;

            GuildCoin -= differ;
            if (GuildCoin < 0)
                GuildCoin = 0;
        }

        public void AddPuzzleCoin(int differ)
        {
            if (differ <= 0)
                return;

            PuzzleCoin += differ;
            if (PuzzleCoin < 0)
                PuzzleCoin = Int32.MaxValue;
        }
        public void SubPuzzleCoin(int differ)
        {
            if (differ <= 0)
                return;

            PuzzleCoin -= differ;
            if (PuzzleCoin < 0)
                PuzzleCoin = 0;
        }

        public void AddPvpCoin(int differ)
        {
            if (differ <= 0)
                return;

            PvpCoin += differ;
            if (PvpCoin < 0)
                PvpCoin = Int32.MaxValue;
        }
        public void SubPvpCoin(int differ)
        {
            if (differ <= 0)
                return;

            PvpCoin -= differ;
            if (PvpCoin < 0)
                PvpCoin = 0;
        }

        public void SetDoneResearch(bool done)
        {
            DoneResearch = done;
        }

        /// <summary>
        /// A null or empty list returns without touching the array. Otherwise state is written to
        /// every listed id below TaskList.Length and ids at or beyond that length are skipped. For
        /// example, with 5 tasks, ids [1, 7] set only entry 1.
        /// </summary>
        public void SetTaskState(List<int> tidList, int state)
        {
            if (tidList == null || tidList.Count == 0)
                return;

            int taskId = 0;
            for (int i = 0; i < tidList.Count; i++)
            {
                taskId = tidList[i];
                if (taskId < TaskList.Length)
                {
                    TaskList.SetValue(state, taskId);
                }
            }
        }

        /// <summary>
        /// Returns -1 for ids that HasTask rejects, meaning ids at or beyond the array length.
        /// </summary>
        public int GetTaskState(int taskid)
        {
            if (HasTask(taskid))
            {
                return TaskList[taskid];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// A task exists when its id is below the array length. TaskList must not be null, because
        /// its Length is read directly.
        /// </summary>
        public bool HasTask(int taskid)
        {
            return taskid < TaskList.Length;
        }

        /// <summary>
        /// Returns true at the first entry equal to 1, and false only after scanning the whole
        /// array.
        /// </summary>
        public bool HasUnReceivedTask()
        {
            for (int i = 0; i < TaskList.Length; ++i)
            {
                if (TaskList[i] == 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
