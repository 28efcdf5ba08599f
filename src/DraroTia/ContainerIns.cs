/*
 * Declares three shop containers that differ only in their refresh keys, shop0, shop1 and shop2.
 * Each one gives ShopData.CreateEntity to the base Container, so every entry it holds is built as
 * a ShopData. Each also passes its optional Dbase straight through to the base.
 */
using Swift;
using Swift.Lib;

namespace DraroTia
{
    public class ShopContainer0 : Container
    {
        public ShopContainer0(IDataDomain domain, Dbase db = null)
            : base(domain, ShopData.CreateEntity, db)
        {
            if (db == null)
            {
                db = new Dbase();
            }
        }

        public override string RefreshKey { get { return "shop0"; } }
    }

    public class ShopContainer1 : Container
    {
        public ShopContainer1(IDataDomain domain, Dbase db = null)
            : base(domain, ShopData.CreateEntity, db)
        {
            if (db == null)
            {
                db = new Dbase();
            }
        }

        public override string RefreshKey { get { return "shop1"; } }
    }

    public class ShopContainer2 : Container
    {
        public ShopContainer2(IDataDomain domain, Dbase db = null)
            : base(domain, ShopData.CreateEntity, db)
        {
            if (db == null)
            {
                db = new Dbase();
            }
        }

        public override string RefreshKey { get { return "shop2"; } }
    }

}
