/*
 * Each shop entry uses its entity index as a numeric config id. The constructor parses the index
 * into id, and Info looks that id up in shop config on every read. Item and SellOut are stored in
 * the entity's Dbase.
 */
using Swift;
using Swift.Lib;
using Game.Config;

namespace DraroTia
{
    public class ShopData : Entity
    {
        int id;
        public ShopData(Container container
            , string index
            , Dbase db
            , bool isDirty)
            : base(container, index, db, isDirty)
        {
            // int.Parse throws if the index is not numeric.
            id = int.Parse(index);
        }

        public ShopInfo Info
        {
            get { return ConfigMgr.Instance.GetShopInfo(id); }
        }

        public Dbase Item
        {
            get { return Get<Dbase>("item"); }
            set { Set<Dbase>("item", value); }
        }

        public bool SellOut
        {
            get { return Get<bool>("so"); }
            set { Set<bool>("so", value); }
        }

        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            return new ShopData(container, index, db, isDirty);
        }
    }
}
