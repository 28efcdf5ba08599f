using Swift;
using Swift.Lib;
using Game.Config;
using DraroTia.Business;

namespace DraroTia
{
    /// <summary>
    /// A stack of one item (ItemInfo id) in the bag, keyed by its token. Equipment is one piece a
    /// stack, worn by the hero whose token is in htoken, and enhanced by exp.
    /// </summary>
    public class Stuff : Entity
    {
        public Stuff(Container container, string index, Dbase db = null, bool isDirty = true)
            : base(container, index, db, isDirty)
        {
            Token = index;
        }

        public string Token
        {
            get { return Get<string>("token"); }
            set { Set<string>("token", value); }
        }

        public int id
        {
            get { return Get<int>("id"); }
            set { Set<int>("id", value); }
        }

        public int Count
        {
            get { return Get<int>("count"); }
            set { Set<int>("count", value); }
        }

        /// <summary>
        /// Enhance exp of a piece of equipment.
        /// </summary>
        public int Exp
        {
            get { return Get<int>("exp"); }
            set { Set<int>("exp", value); }
        }

        public string htoken
        {
            get { return Get<string>("htoken"); }
            set { Set<string>("htoken", value); }
        }

        public bool Used
        {
            get { return !string.IsNullOrEmpty(htoken); }
        }

        /// <summary>
        /// The enhance level that Exp pays for on the item's rank.
        /// </summary>
        public int Level
        {
            get
            {
                int left;
                return bnCommonHelper.EquipLevelCalc(stInfo.rank, Exp, out left);
            }
        }

        public ItemInfo stInfo
        {
            get { return ConfigMgr.Instance.GetItemInfo(id); }
        }

        public bool CanUse()
        {
            return stInfo.usable == 1 && Count > 0;
        }

        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            return new Stuff(container, index, db, isDirty);
        }
    }

    public class StuffContainer : Container
    {
        public StuffContainer(IDataDomain domain, Dbase db = null)
            : base(domain, Stuff.CreateEntity, db)
        {
        }

        public override string RefreshKey { get { return "stuffP"; } }

        public int GetStuffTotalCount(int id)
        {
            return bnCommonHelper.GetStuffCount((PlayerData)Domain, id);
        }
    }
}
