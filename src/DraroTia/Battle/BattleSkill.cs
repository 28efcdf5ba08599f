using System;
using Game.Config;

namespace DraroTia.Battle
{
    /// <summary>
    /// Base of the skill scripts (SkillGp*): holds the skill's config row and the shared damage rule.
    /// </summary>
    public abstract class BattleSkill
    {
        protected SkillInfo info;
        private IBattle bat;

        protected BattleSkill(int sid)
        {
            info = ConfigMgr.Instance.GetSkillInfo(sid);
            if (info == null)
            {
                throw new Exception(string.Format("找不到技能配置 id={0}", sid));
            }
        }

        public void Fire(BattleHeroData me, BattleHeroData enemy, IBattle bat)
        {
            this.bat = bat;
            RunSkill(me, enemy, bat);
            // The skill's buff (SkillInfo.buff) lands on a foe that is still standing.
            if (info.buff > 0 && enemy.alive)
            {
                bat.AddBuff(enemy, info.buff);
            }
        }

        protected abstract void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat);

        /// <summary>
        /// A base of 0 or less is computed from the attacker: attack plus the skill's ratio columns
        /// (tenths of a percent) of attack, agi, str and mag. percent scales the base (100 = as is);
        /// pierce above 0 ignores the defender's defence.
        /// </summary>
        protected int DamageCalc(BattleHeroData me, BattleHeroData enemy, int baseDmg, int percent, int pierce)
        {
            if (baseDmg <= 0)
            {
                int atk = me.GetAttrib(bat, "attack");
                baseDmg = atk + (atk * info.attack_ratio + me.GetAttrib(bat, "agi") * info.agi_ratio
                    + me.GetAttrib(bat, "str") * info.str_ratio + me.GetAttrib(bat, "mag") * info.magi_ratio) / 1000;
            }
            return BattleCalc.Mitigate(baseDmg * percent / 100, enemy, bat, pierce > 0);
        }
    }

    /// <summary>
    /// Builds the skill script named by SkillInfo.script (a SkillGp* class of this namespace).
    /// </summary>
    public class SkillFactory
    {
        public static readonly SkillFactory Instance = new SkillFactory();

        public BattleSkill CreateSkill(string script, int sid)
        {
            Type t = typeof(BattleSkill).Assembly.GetType(typeof(BattleSkill).Namespace + "." + script);
            if (t == null || !t.IsSubclassOf(typeof(BattleSkill)))
            {
                throw new Exception(string.Format("找不到技能脚本 {0} (id={1})", script, sid));
            }
            return (BattleSkill)Activator.CreateInstance(t, sid);
        }
    }
}
