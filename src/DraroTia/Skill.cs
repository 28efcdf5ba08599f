/*
 * A skill is an entity keyed by its token, storing a group id gid, an htoken string and a priv
 * flag. Used is true whenever htoken is non-empty. Config is reached through gid, and when a level
 * is given it is first turned into a concrete skill id.
 */
using Swift;
using Swift.Lib;
using Game.Config;

namespace DraroTia
{
    public class Skill : Entity
    {
        SkillInfo skillinfo;
        public bool IsCheck = true;
        /// <summary>
        /// A new skill gets gid 0, an empty htoken and priv false. A loaded skill only gets gid 0
        /// when that key is missing. Token always mirrors the index.
        /// </summary>
        public Skill(Swift.Container container
            , string index
            , Dbase db = null
            , bool isDirty = true)
            : base(container, index, db, isDirty)
        {
            Token = index;
            if (db == null)
            {
                gid = 0;
                htoken = string.Empty;
                priv = false;
            }
            else if (!db.ContainsKey("gid"))
            {
                gid = 0;
            }
        }

        public string Token
        { 
            get{return Get<string>("token");}
            set { Set<string>("token", value); }
        }

        public int gid
        {
            get { return Get<int>("gid"); }
            set { Set<int>("gid", value); }
        }

        public string htoken
        {
            get{return Get<string>("htoken");}
            set{Set<string>("htoken", value);}
        }

        public bool priv
        {
            get { return Get<bool>("priv"); }
            set { Set<bool>("priv", value); }
        }

        public SkillInfo Info
        {
            get { return ConfigHelper.GetSkillGroupInfo(gid); }
        }

        public bool Used
        {
            get { return !string.IsNullOrEmpty(htoken); }
        }

        public int GetSkillID(int level)
        {
            return ConfigHelper.GetSkillID(gid, level);
        }

        /// <summary>
        /// This takes two lookups: gid plus level give a skill id, which then gives the SkillInfo.
        /// Info, by contrast, asks for the group entry by gid alone.
        /// </summary>
        public SkillInfo GetInfo(int level)
        {
            int id = ConfigHelper.GetSkillID(gid, level);
            return ConfigMgr.Instance.GetSkillInfo(id);
        }

        public override void Init()
        {
            base.Init();
        }

        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            return new Skill(container, index, db, isDirty);
        }
    }
}
