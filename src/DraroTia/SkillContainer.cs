/*
 * Holds skills built through Skill.CreateEntity under the refresh key skillP. GetSkillList returns
 * every held skill whose priv flag is false, in Values enumeration order.
 */
using System.Collections.Generic;
using Swift.Lib;
using Swift;

namespace DraroTia
{
    public class SkillContainer : Container
    {
        public SkillContainer(Swift.IDataDomain domain, Swift.Lib.Dbase db = null)
            : base(domain, Skill.CreateEntity, db) 
        {
            if (db == null)
            {
                db = new Dbase();
            }
        }

        public override string RefreshKey { get { return "skillP"; } }

        public override void Init()
        {
            base.Init();
        }

        public List<Skill> GetSkillList()
        {
            List<Skill> Skills = new List<Skill>();

            foreach (Entity e in Values)
            {
                Skill skill = e as Skill;
                // Skills flagged priv are left out of the returned list.
                if (skill.priv)
                    continue;

                Skills.Add(skill);
            }
            return Skills;
        }
    }
}
