using System.Collections;
using System.Collections.Generic;
using Swift;
using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// One player's data: the profile and the containers, each sent and saved under its RefreshKey.
    /// </summary>
    public class PlayerData : DataDomain
    {
        private Container[] shops;
        private List<Container> parts;

        public PlayerData()
        {
            Profile = new PlayerProfile(this);
            HeroMgr = new HeroContainer(this);
            SkillMgr = new SkillContainer(this);
            StuffMgr = new StuffContainer(this);
            // Indexed by ShopType.
            shops = new Container[] { new ShopContainer0(this), new ShopContainer1(this), new ShopContainer2(this) };
            parts = new List<Container>(shops) { HeroMgr, SkillMgr, StuffMgr };
        }

        public PlayerProfile Profile { get; private set; }
        public HeroContainer HeroMgr { get; private set; }
        public SkillContainer SkillMgr { get; private set; }
        public StuffContainer StuffMgr { get; private set; }

        public Container GetShop(int type)
        {
            return shops[type];
        }

        /// <summary>
        /// Every part, whole: [{rKey, rInfo}, ...].
        /// </summary>
        public List<Dbase> GetRefreshDbs()
        {
            List<Dbase> lst = new List<Dbase> { Profile.GetRefreshDb() };
            parts.ForEach(c => lst.Add(c.GetRefreshDb()));
            return lst;
        }

        /// <summary>
        /// Applies [{rKey, rInfo}, ...] to the part of each rKey, then raises the player sync (type 0)
        /// for every object that changed, so each routine sees all parts of the refresh applied.
        /// With full, entities missing from rInfo are removed.
        /// </summary>
        public void ApplyRefresh(IEnumerable refresh, bool full)
        {
            List<System.Action> syncs = new List<System.Action>();
            foreach (Dbase item in refresh)
            {
                string key = item.QueryString("rKey");
                Dbase info = item.Query<Dbase>("rInfo");
                if (key == Profile.RefreshKey)
                {
                    Dbase changed = Profile.Refresh(info);
                    if (changed.Count > 0)
                    {
                        syncs.Add(() => IDirtyObject.RaiseSync((int)IDirtyObject.DirtyType.Player, Profile, Profile.GetDbase(), changed));
                    }
                    continue;
                }
                Container c = parts.Find(x => x.RefreshKey == key);
                if (c != null)
                {
                    c.Refresh(info, full, (d, props, changed) => syncs.Add(() => IDirtyObject.RaiseSync((int)IDirtyObject.DirtyType.Player, d, props, changed)));
                }
            }
            syncs.ForEach(raise => raise());
        }

        /// <summary>
        /// The whole player as {rKey: rInfo}, as the server keeps it in its save file.
        /// </summary>
        public Dbase Save()
        {
            Dbase db = new Dbase();
            GetRefreshDbs().ForEach(r => db[r.QueryString("rKey")] = r.Query<Dbase>("rInfo"));
            return db;
        }

        /// <summary>
        /// A player from what Save gave; raises no sync (client and server may share a process).
        /// </summary>
        public static PlayerData Load(Dbase save)
        {
            PlayerData player = new PlayerData();
            player.Profile.Refresh(save.Query<Dbase>(player.Profile.RefreshKey));
            player.parts.ForEach(c => c.Refresh(save.Query<Dbase>(c.RefreshKey), true, null));
            return player;
        }
    }
}
