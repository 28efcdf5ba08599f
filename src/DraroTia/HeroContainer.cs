/*
 * Holds a player's heroes, builds each entry through Hero.CreateEntity, and reports heroP as its
 * refresh key.
 */
using Swift;
using Swift.Lib;
using Game.Config;

namespace DraroTia
{
    public class HeroContainer : Container
    {
        public HeroContainer(IDataDomain domain, Swift.Lib.Dbase db = null)
            : base(domain, Hero.CreateEntity, db) 
        {
            if (db == null)
            {
                db = new Dbase();
            }
        }

        public override string RefreshKey { get { return "heroP"; } }

        public override void Init()
        {
            base.Init();
        }
    }
}
