/*
 * A hero is stored as an entity with a token, a config id, a level, three skill slot strings and a
 * Dbase of equipment tokens keyed by slot number. Derived values are looked up in game config on
 * every read: the id gives hero info and rank, and the level gives a growth ratio. Each combat
 * stat is its initial value plus growth times that ratio, then adjusted for equipment by a helper.
 * Methods fill or clear skill slots 2 and 3 and the equipment slots, and return the token the slot
 * held before.
 */
using System;
using Swift;
using Swift.Lib;
using Game.Config;
using DraroTia.Business;

namespace DraroTia
{
    public class Hero : Entity
    {
        /// <summary>
        /// A new hero (db is null) gets id 0, level 1, empty skill slots and an empty equipment
        /// Dbase. A loaded hero only gets defaults for the id, level, s2, s3 and equip keys that
        /// are missing from its db, so stored values are kept. Token always mirrors the entity
        /// index.
        /// </summary>
        public Hero(Container container
            , string index
            , Dbase db = null
            , bool isDirty = true)
            : base(container, index, db, isDirty) 
        {
            Token = index;
            if (db == null)
            {
                id = 0;
                Level = 1;
                S1 = string.Empty;
                S2 = string.Empty;
                S3 = string.Empty;
                Equip = new Dbase();
            }
            else
            {
                if (!db.ContainsKey("id"))
                {
                    id = 0;
                }
                if (!db.ContainsKey("level"))
                {
                    Level = 1;
                }
                if (!db.ContainsKey("s2"))
                {
                    S2 = string.Empty;
                }
                if (!db.ContainsKey("s3"))
                {
                    S3 = string.Empty;
                }
                if (!db.ContainsKey("equip"))
                {
                    Equip = new Dbase();
                }
            }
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

        public int Level
        {
            get { return Get<int>("level"); }
            set { Set<int>("level", value); }
        }

        public string S1
        {
            get { return Get<string>("s1"); }
            set { Set<string>("s1", value); }
        }

        public string S2
        {
            get { return Get<string>("s2"); }
            set { Set<string>("s2", value); }
        }

        public string S3
        {
            get { return Get<string>("s3"); }
            set { Set<string>("s3", value); }
        }

        public Dbase Equip
        {
            get { return Get<Dbase>("equip"); }
            set { Set<Dbase>("equip", value); }
        }

        public int Quality
        {
            // This is 0 when GetHeroInfo returns null for the current id.
            get { return hInfo == null ? 0 : hInfo.rank; }
        }

        public int VitalityLevel
        {
            get
            {
                RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(Quality);
                return rankInfo == null ? 0 : rankInfo.skill_grade;
            }
        }

        public HeroInfo hInfo
        {
            // This is fetched from ConfigMgr on every access, so changing id, as Upgrade does,
            // changes every derived stat at once.
            get { return ConfigMgr.Instance.GetHeroInfo(id); }
        }

        public HeroGradeInfo hgInfo
        {
            get { return ConfigMgr.Instance.GetHeroGradeInfo(Level); }
        }

        public int HP
        {
            get
            {
                // The base value is init + grow * grow_ratio for the current level. For example,
                // hp_init 100, hp_grow 10 and grow_ratio 2.5 give 125 before equipment. Both hInfo
                // and hgInfo are dereferenced, so both must resolve.
                float val = hInfo.hp_init + hInfo.hp_grow * hgInfo.grow_ratio;
                return bnCommonHelper.HeroEquipAddCalc("hp", this).ApplyToVal_Int(val, true);
            }
        }

        public int Attack
        {
            get
            {                
                float val = hInfo.attack_init + hInfo.attack_grow * hgInfo.grow_ratio;
                return bnCommonHelper.HeroEquipAddCalc("attack", this).ApplyToVal_Int(val, true);
            }
        }

        public int Defend
        {
            get
            {
                float val = hInfo.defend_init + hInfo.defend_grow * hgInfo.grow_ratio;
                // The key passed here is "defence", not "defend". The helper receives this string
                // together with the hero.
                return bnCommonHelper.HeroEquipAddCalc("defence", this).ApplyToVal_Int(val, true);
            }
        }

        public int Agi
        {
            get
            {
                float val = hInfo.agi_init + hInfo.agi_grow * hgInfo.grow_ratio;
                return bnCommonHelper.HeroEquipAddCalc("agi", this).ApplyToVal_Int(val, true);
            }
        }

        public int Str
        {
            get
            {                
                float val = hInfo.str_init + hInfo.str_grow * hgInfo.grow_ratio;
                return bnCommonHelper.HeroEquipAddCalc("str", this).ApplyToVal_Int(val, true);
            }
        }

        public int Mag
        {
            get
            {
                float val = hInfo.mag_init + hInfo.mag_grow * hgInfo.grow_ratio;
                return bnCommonHelper.HeroEquipAddCalc("mag", this).ApplyToVal_Int(val, true);
            }
        }

        public int Weapon_resistance
        { 
            get { return 0; }
        }

        public int Surgery_resistance
        { 
            get { return 0; }
        }

        public int Magic_resistance
        { 
            get { return 0; }
        }

        /// <summary>
        /// Sets id to the next rank's id in the same hero group, so Quality and every stat follow
        /// the new config entry while Level stays the same.
        /// </summary>
        public void Upgrade()
        {
            id = ConfigHelper.GetNextHeroRank(hInfo.group, Quality);
        }

        public void UpLevel()
        {
            Level++;
        }

        /// <summary>
        /// Only indices 1 to 3 are valid here and any other index throws. SetSkill and
        /// TakeOffSkill, by contrast, ignore unknown indices.
        /// </summary>
        public bool HasSkill(int index)
        {
            switch (index)
            {
                case 1:
                    return !string.IsNullOrEmpty(S1);
                case 2:
                    return !string.IsNullOrEmpty(S2);
                case 3:
                    return !string.IsNullOrEmpty(S3);
                default:
                    break;
            }
            throw new System.Exception("技能索引错误！");
        }

        public bool HasEquip(int index)
        {
            // A slot counts as filled only when its key exists and holds a non-empty token,
            // because TakeOffEquip leaves the key in place with an empty value.
            return Equip.ContainsKey(index.ToString()) && !string.IsNullOrEmpty(Equip.QueryString(index.ToString()));
        }

        public bool HasEquip(string etoken)
        {
            // An empty or null token returns false straight away, so it never matches a cleared
            // slot.
            if (string.IsNullOrEmpty(etoken))
            {
                return false;
            }
            foreach (string token in Equip.Values)
			{
			    if (token.Equals(etoken))
			    {
			    	return true;
			    }
			}
            return false;
        }

        public bool HasEquips()
        {
            // Checks slots 1 through 4 only.
            for (int i = 1; i < 5; ++i)
			{
			    if (HasEquip(i))
			    {
			    	return true;
			    }
			}
            return false;
        }

        /// <summary>
        /// Only slots 2 and 3 can be written. For index 1 or any other index, nothing changes and
        /// an empty string is returned.
        /// </summary>
        public string SetSkill(int idx, string stoken)
        {
            string skill = string.Empty;
            switch (idx)
            {
                case 2:
                    skill = S2;
                    S2 = stoken;
                    break;
                case 3:
                    skill = S3;
                    S3 = stoken;
                    break;
                default:
                    break;
            }
            
            return skill;
        }
        public string TakeOffSkill(int idx)
        {
            string skill = string.Empty;
            switch (idx)
            {
                case 2:
                    skill = S2;
                    S2 = string.Empty;
                    break;
                case 3:
                    skill = S3;
                    S3 = string.Empty;
                    break;
                default:
                    break;
            }
            return skill;
        }

        /// <summary>
        /// S2 is checked first, so if both slots hold the same token only S2 is cleared. S1 is
        /// never touched.
        /// </summary>
        public void TakeOffSkill(string stoken)
        {
            if (stoken == S2)
            {
                S2 = string.Empty;
            }
            else if (stoken == S3)
            {
                S3 = string.Empty;
            }
        }

        public string SetEquip(int idx, string etoken)
        {
            string equip = Equip.QueryString(idx.ToString());
            Equip.Set(idx.ToString(), etoken); 
            // Assigning Equip to itself sends the changed Dbase back through the property setter,
            // so the change also passes through Set and does not stay only inside the nested
            // Dbase.
            Equip = Equip;
            return equip;
        }

        public string TakeOffEquip(int idx)
        {
            string equip = Equip.QueryString(idx.ToString());
            Equip.Set(idx.ToString(), string.Empty);
            Equip = Equip;
            return equip;
        }

        /// <summary>
        /// Finds the first slot key holding this token and clears that slot by number. The key must
        /// parse as an int. If nothing matches, the hero is left unchanged.
        /// </summary>
        public void TakeOffEquip(string etoken)
        {
            string eidx = string.Empty;
            foreach (string key in Equip.Keys)
            {
                if (Equip.QueryString(key) == etoken)
                {
                    eidx = key;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(eidx))
            {
                TakeOffEquip(int.Parse(eidx));
            }
        }

        public void ClearEquip()
        {
            Equip.Clear();
            // Writes the emptied Dbase back through the setter, in the same way as SetEquip.
            Equip = Equip;
        }

        public override void Init()
        {
            base.Init();
        }


        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            return new Hero(container, index, db, isDirty);
        }
    }
}
