/*
 * Holds one combatant's stats, up to three skill slots and its energy for a Battle. It is filled
 * either from a fight config entry (LoadNpcProper) or from a player's hero and that player's
 * skills (LoadHeroProper). Both loaders start hp at full, read skill costs from config and build
 * the runnable skill objects through SkillFactory, so a skill id of 0 or below leaves that slot
 * empty. Battle reads alive, canskill and the combo rolls to choose actions, and calls Hurt, Heal,
 * AddEnergy and LoseEnergy to change hp and energy. Attribute reads add buff adjustments through
 * the IBattle held in Owner.
 */
using System;
using Game.Config;

namespace DraroTia.Battle
{
    /// <summary>
    /// 战斗英雄数据，在战斗数据上进行初始化
    /// </summary>
    public class BattleHeroData
    {
        public int id;
        public int level;
        public int attack;
        public int defend;
        public int totalhp;
        public int hp;
        public int agi;
        public int str;
        public int mag;
        public int weapon_resistance;
        public int surgery_resistance;
        public int magic_resistance;

        /// <summary>
        /// A skill id of 0 or below means an empty slot; every property and loader below checks for
        /// that.
        /// </summary>
        public int skillid_1;
        public int skillcost_1;
        public int skillid_2;
        public int skillcost_2;
        /// <summary>
        /// Compared against a roll from RandomRange(1, 10001) in Canskill2 and Canskill3, so a
        /// higher value makes the chain continue more often.
        /// </summary>
        public int skillcombo_2;
        public int skillid_3;
        public int skillcost_3;
        public int skillcombo_3;

        public BattleSkill skill1;
        public BattleSkill skill2;
        public BattleSkill skill3;

        /// <summary>
        /// GetAttrib and GetSkillAdd read Owner as IBattle to fetch buff adjustments.
        /// </summary>
        public object Owner;//英雄的主人，由上层的程序决定，一般是玩家和NPC，用于扩展属性，战斗时用到特殊函数

        /// <summary>
        /// Decides which hero falls when a duel hits the 30-round cap.
        /// </summary>
        public bool isNpc;
        public int camp;
        /// <summary>
        /// AddEnergy caps it at skillcost_1 and LoseEnergy floors it at 0.
        /// </summary>
        public int energy;
        public int index;

        public BattleHeroData(int heroid)
        {
            id = heroid;
        }

        public bool alive
        {
            get { return hp > 0; }
        }

        public bool canskill
        {
            // With skillcost_1 = 200, a hero needs two landed normal attacks (100 each) before it
            // can cast.
            get { return (skillid_1 > 0 && energy >= skillcost_1); }
        }

        public bool Canskill2
        {
            // Needs skill 1 to exist as well, and each read draws a new roll.
            get { return (skillid_1 > 0 && skillid_2 > 0 && Swift.RandomUtil.Instance.RandomRange(1, 10001) <= skillcombo_2); }
        }

        public bool Canskill3
        {
            // Needs slots 2 and 3 but does not check slot 1.
            get { return (skillid_2 > 0 && skillid_3 > 0 && Swift.RandomUtil.Instance.RandomRange(1, 10001) <= skillcombo_3); }
        }

        /// <summary>
        /// Looked up in ConfigMgr on every access, with no cached result.
        /// </summary>
        public SkillInfo sInfo1
        {
            get
            {
                if (skillid_1 > 0)
                {
                    return ConfigMgr.Instance.GetSkillInfo(skillid_1);
                }

                return null;
            }
        }

        public SkillInfo sInfo2
        {
            get
            {
                if (skillid_2 > 0)
                {
                    return ConfigMgr.Instance.GetSkillInfo(skillid_2);
                }

                return null;
            }
        }

        public SkillInfo sInfo3
        {
            get
            {
                if (skillid_3 > 0)
                {
                    return ConfigMgr.Instance.GetSkillInfo(skillid_3);
                }

                return null;
            }
        }

        public void Hurt(int dmg)
        {
            // Clamped at 0. With Int32.MaxValue and hp 500, hp - dmg is negative without
            // overflowing, so hp becomes 0.
            hp = Math.Max(hp - dmg, 0);
        }

        public void Heal(int heal)
        {
            // Capped at totalhp: hp 80, totalhp 100, heal 50 gives 100.
            hp = Math.Min(hp + heal, totalhp);
        }

        public bool AddEnergy(int val)
        {
            // Example: cost 100, energy 80, +100 gives 100 and returns true; at energy 100 it
            // returns false and leaves energy unchanged.
            if (skillid_1 > 0 && energy < skillcost_1)
            {
                energy = Math.Min(energy + val, skillcost_1);
                return true;
            }

            return false;
        }

        public bool LoseEnergy(int val)
        {
            // Returns true whenever slot 1 exists, even when energy is already 0.
            if (skillid_1 > 0)
            {
                energy = Math.Max(energy - val, 0);
                return true;
            }

            return false;
        }

        public T GetOwner<T>()
        {
            // Returns default(T), which is null for an interface, when Owner is not a T.
            if (Owner is T)
            {
                return (T)Owner;
            }

            return default(T);
        }

        public int GetAttrib(IBattle ibat, string key)
        {
            int baseVal = 0;
            // The key "defence" maps to the defend field; an unknown key leaves baseVal at 0.
            switch (key)
            {
                case "attack":
                    {
                        baseVal = attack;
                    }
                    break;
                case "defence":
                    {
                        baseVal = defend;
                    }
                    break;
                case "str":
                    {
                        baseVal = str;
                    }
                    break;
                case "agi":
                    {
                        baseVal = agi;
                    }
                    break;
                case "mag":
                    {
                        baseVal = mag;
                    }
                    break;
                default:
                    {
                        break;
                    }
            }

            // A base value of 0 or below returns 0 without applying any buff adjustment.
            if (baseVal > 0)
            {
                return GetOwner<IBattle>().GetAttribAdjust(this, key).ApplyToVal_Int(baseVal, true);
            }

            return 0;
        }

        public DeltaData GetSkillAdd()
        {
            return GetOwner<IBattle>().GetAttribAdjust(this, "skilladd");
        }

        //载入任务战斗英雄数据
        public void LoadNpcProper(int fid)
        {
            FightInfo info = ConfigMgr.Instance.GetFightInfo(fid);

            // The hero starts at full health, because totalhp is taken from the same value.
            hp = info.hp;
            totalhp = hp;
            attack = info.attack;
            defend = info.defend;
            agi = info.agi;
            str = info.str;
            mag = info.mag;
            weapon_resistance = info.weapon_resistance;
            surgery_resistance = info.surgery_resistance;
            magic_resistance = info.magic_resistance;

            skillid_1 = info.skill_1;
            skillid_2 = info.skill_2;
            skillid_3 = info.skill_3;

            skillcombo_2 = info.skill_2_combo;
            skillcombo_3 = info.skill_3_combo;

            // The skill's vitality from config becomes its energy cost, and its script picks the
            // skill object that SkillFactory builds.
            if (skillid_1 > 0)
            {
                skillcost_1 = sInfo1.vitality;
                skill1 = SkillFactory.Instance.CreateSkill(sInfo1.script, skillid_1);
            }

            if (skillid_2 > 0)
            {
                skillcost_2 = sInfo2.vitality;
                skill2 = SkillFactory.Instance.CreateSkill(sInfo2.script, skillid_2);
            }

            if (skillid_3 > 0)
            {
                skillcost_3 = sInfo3.vitality;
                skill3 = SkillFactory.Instance.CreateSkill(sInfo3.script, skillid_3);
            }
        }

        //载入玩家英雄角色数据
        public void LoadHeroProper(DraroTia.PlayerData player, DraroTia.Hero h)
        {
            level = h.Level;
            hp = h.HP;
            totalhp = hp;
            attack = h.Attack;
            defend = h.Defend;
            agi = h.Agi;
            str = h.Str;
            mag = h.Mag;
            weapon_resistance = h.Weapon_resistance;
            surgery_resistance = h.Surgery_resistance;
            magic_resistance = h.Magic_resistance;

            // Each slot is resolved through the player's SkillMgr, and a missing skill leaves an
            // id of 0.
            DraroTia.Skill skl = (DraroTia.Skill)player.SkillMgr.Query(h.S1);
            skillid_1 = (skl == null ? 0 : ConfigHelper.GetSkillID(skl.gid, h.VitalityLevel));

            skl = (DraroTia.Skill)player.SkillMgr.Query(h.S2);
            skillid_2 = (skl == null ? 0 : ConfigHelper.GetSkillID(skl.gid, h.VitalityLevel));


            skl = (DraroTia.Skill)player.SkillMgr.Query(h.S3);
            skillid_3 = (skl == null ? 0 : ConfigHelper.GetSkillID(skl.gid, h.VitalityLevel));

            // Chain chances are derived from each pair of adjacent skill ids, with a factor of 1
            // for slot 2 and 0.8 for slot 3.
            skillcombo_2 = BattleCalc.CalcSkillProb(skillid_1, skillid_2, 1);
            skillcombo_3 = BattleCalc.CalcSkillProb(skillid_2, skillid_3, 0.8f);

            if (skillid_1 > 0)
            {
                skillcost_1 = sInfo1.vitality;
                skill1 = SkillFactory.Instance.CreateSkill(sInfo1.script, skillid_1);
            }

            if (skillid_2 > 0)
            {
                skillcost_2 = sInfo2.vitality;
                skill2 = SkillFactory.Instance.CreateSkill(sInfo2.script, skillid_2);
            }

            if (skillid_3 > 0)
            {
                skillcost_3 = sInfo3.vitality;
                skill3 = SkillFactory.Instance.CreateSkill(sInfo3.script, skillid_3);
            }
        }
    }
}
