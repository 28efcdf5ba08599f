using System.Collections.Generic;
using Game.Config;

namespace DraroTia.Battle
{
    /// <summary>
    /// A buff's type is its BuffInfo id (skills check ids, e.g. 33 poison); these name the ones in code.
    /// </summary>
    public enum BuffType
    {
        Slow = 21,
    }

    public class Buff
    {
        public BuffInfo info;
        public BattleHeroData owner;
        public int multiple;
        public int round;
    }

    /// <summary>
    /// Buffs of every hero in one battle, in the order they were added.
    /// </summary>
    public class BuffMgr
    {
        private List<Buff> buffs = new List<Buff>();

        /// <summary>
        /// A buff the target already has stacks one more multiple and restarts its rounds. Returns
        /// null for an unknown id or a fallen target.
        /// </summary>
        public Buff AddBuff(int buffID, object caster, BattleHeroData target)
        {
            BuffInfo info = ConfigMgr.Instance.GetBuffInfo(buffID);
            if (info == null || target == null || !target.alive)
            {
                return null;
            }
            Buff b = buffs.Find(x => x.owner == target && x.info.id == buffID);
            if (b == null)
            {
                b = new Buff { info = info, owner = target };
                buffs.Add(b);
            }
            b.multiple++;
            b.round = info.round;
            return b;
        }

        /// <summary>
        /// The hero's buffs of that type; type 0 gives all of them.
        /// </summary>
        public List<Buff> GetBuffByType(BattleHeroData hero, int bufftype)
        {
            return buffs.FindAll(x => x.owner == hero && (bufftype == 0 || x.info.id == bufftype));
        }

        public List<Buff> GetOwnerAllBuffs(BattleHeroData hero)
        {
            return GetBuffByType(hero, 0);
        }

        /// <summary>
        /// Counts every buff down by rounds; removes and returns those that ran out.
        /// </summary>
        public List<Buff> UpdataAllBuff(int rounds)
        {
            buffs.ForEach(x => x.round -= rounds);
            List<Buff> expired = buffs.FindAll(x => x.round <= 0);
            buffs.RemoveAll(x => x.round <= 0);
            return expired;
        }

        public void RemoveBuff(BattleHeroData hero)
        {
            buffs.RemoveAll(x => x.owner == hero);
        }

        /// <summary>
        /// A new hero takes over ("buff清空 怒气继承"): neither keeps buffs; Battle copies the energy.
        /// </summary>
        public void Inherit(BattleHeroData from, BattleHeroData to)
        {
            RemoveBuff(from);
            RemoveBuff(to);
        }

        /// <summary>
        /// Sum of the hero's buffs on a stat key (BuffInfo.prop), each scaled by its multiple.
        /// </summary>
        public DeltaData GetBuffAttribts(BattleHeroData hero, string key)
        {
            DeltaData d = DeltaData.Empty;
            foreach (Buff b in GetBuffByType(hero, 0))
            {
                if (b.info.prop == key)
                {
                    d += new DeltaData { Plus = b.info.plus * b.multiple, Ratio = b.info.ratio * b.multiple };
                }
            }
            return d;
        }
    }
}
