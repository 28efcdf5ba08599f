/*
 * Stateless helpers that read the player's managers and the ConfigMgr tables to answer UI and
 * business questions. They list a hero's skills and compute power scores with one fixed weighting:
 * attack×3, defend×2, hp×0.25, and agi, str and mag ×1. They also build before/after stat tables
 * for rank changes and turn accumulated exp into equipment or sect grades. Further helpers scale
 * equipment bonuses by level, format reward lists, and report whether free equipment, free skills
 * or sign-in rewards are available. Power and stat helpers call one another, for example
 * GetHeroPropValue reaching ForceScoreCalc for the power key.
 */
using System.Collections.Generic;
using System.Text;
using Game.Config;
using DraroTia;
using DraroTia.Battle;
using Swift;
using Swift.Lib;

namespace DraroTia.Business {
    /// <summary>
    /// 业务逻辑数据管理层
    /// 存储一些通用的逻辑
    /// </summary>
    public static class bnCommonHelper {
        /// <summary>
        /// 获取英雄技能的Gid列表
        /// </summary>
        public static List<int> GetHeroSkillGidList(PlayerData player, Hero hero) {
            // Slots are queried in order S1, S2, S3, and any slot whose query gives null is
            // skipped. The list holds 0–3 gids in slot order, and a gid appearing in two slots is
            // listed twice.
            List<int> ret = new List<int>();
            var skill = (Skill)player.SkillMgr.Query(hero.S1);
            if (skill != null) {
                ret.Add(skill.gid);
            }
            skill = (Skill)player.SkillMgr.Query(hero.S2);
            if (skill != null) {
                ret.Add(skill.gid);
            }
            skill = (Skill)player.SkillMgr.Query(hero.S3);
            if (skill != null) {
                ret.Add(skill.gid);
            }
            return ret;
        }

        public static bool HasSkill(PlayerData player, int gid) {
            foreach (Skill skill in player.SkillMgr.Values) {
                // Private skills are ignored even when their gid matches, so only non-private
                // skills count as owned.
                if (skill.priv) continue;

                if (skill.gid == gid) return true;
            }

            return false;
        }

        /// <summary>
        /// 江湖力量计算
        /// </summary>
        public static int ForceScoreCalc(Hero hero) {
            // For example, attack 100, defend 50, HP 1000 and agi/str/mag 10 each give 300 + 100 +
            // 250 + 30 = 680. The 0.25f term makes the sum float before rounding.
            return (int)System.Math.Round(hero.Attack * 3 + hero.Defend * 2 + hero.HP * 0.25f + hero.Agi + hero.Str + hero.Mag);
        }

        /// <summary>
        /// 武侠力量计算
        /// </summary>
        public static int ForceScoreCalc(int gid, int rank, int level) {
            HeroInfo info = ConfigHelper.GetHeroInfo(gid, rank);
            HeroGradeInfo gInfo = ConfigMgr.Instance.GetHeroGradeInfo(level);
            float val = 0;
            // Each stat is init + grow × the level's grow_ratio, weighted exactly like the Hero
            // overload. The result therefore matches it for a hero whose stats equal the table
            // values.
            val += (info.attack_init + info.attack_grow * gInfo.grow_ratio) * 3;
            val += (info.defend_init + info.defend_grow * gInfo.grow_ratio) * 2;
            val += (info.hp_init + info.hp_grow * gInfo.grow_ratio) * 0.25f;
            val += (info.agi_init + info.agi_grow * gInfo.grow_ratio) * 1;
            val += (info.str_init + info.str_grow * gInfo.grow_ratio) * 1;
            val += (info.mag_init + info.mag_grow * gInfo.grow_ratio) * 1;
            return (int)System.Math.Round(val);
        }

        /// <summary>
        /// 武侠力量计算
        /// </summary>
        public static int ForceScoreCalc(NpcInfo npc) {
            FightInfo info = ConfigMgr.Instance.GetFightInfo(npc.fight_id);
            // Uses the NPC's fight table stats with the common weights, then scales the whole sum
            // by GlobalConst.NpcPowerAmp before rounding.
            return (int)System.Math.Round((info.attack * 3 + info.defend * 2 + info.hp * 0.25f + info.agi + info.str + info.mag) * GlobalConst.NpcPowerAmp);
        }

        /// <summary>
        /// 根据英雄静态数据和等级，计算武侠战力
        /// </summary>
        public static int ForceScoreDeltaCalc(HeroInfo info, int level) {
            HeroGradeInfo levelInfo = ConfigMgr.Instance.GetHeroGradeInfo(level);
            HeroGradeInfo nextLevelInfo = ConfigMgr.Instance.GetHeroGradeInfo(level + 1);
            float val = info.attack_grow * 3
                          + info.defend_grow * 2
                          + info.hp_grow * 0.25f
                          + info.agi_grow
                          + info.str_grow
                          + info.mag_grow;
            // The weighted grow sum is scaled by the grow_ratio gap between level and level + 1;
            // for example, ratios 4 and 5 multiply it by 1. If either grade row is missing, the
            // unscaled sum is returned.
            if (levelInfo != null && nextLevelInfo != null) {
                val *= (nextLevelInfo.grow_ratio - levelInfo.grow_ratio);
            }
            return (int)System.Math.Round(val);
        }

        /// <summary>
        /// 装备力量计算
        /// </summary>
        public static int ForceScoreCalc_Equip(int eid) {
            ItemInfo itemInfo = ConfigMgr.Instance.GetItemInfo(eid);
            // Only equipment counts; any other item scores 0. Percent bonuses
            // do not enter the score.
            if (itemInfo.type != ItemTypeDefine.Equip)
                return 0;
            // relation links the item to its equipment property row, whose flat add_* fields use
            // the common weighting.
            EquipPropInfo info = ConfigMgr.Instance.GetEquipPropInfo(itemInfo.relation);
            return (int)System.Math.Round((info.add_attack * 3 + info.add_defend * 2 + info.add_hp * 0.25f + info.add_agi + info.add_str + info.add_mag));
        }

        /// <summary>
        /// 突破属性变化
        /// </summary>
        public static Dictionary<string, int[]> PropChangeAfterUpgrade(Hero hero) {
            Dictionary<string, int[]> dict = new Dictionary<string, int[]>();
            int after = hero.Quality;
            // Compares the hero's previous rank (Quality − 1) with the current one, so it
            // describes a rank change already made. Each entry is {before, after}.
            int before = after-1;
            
            RankInfo rankInfo1 = ConfigMgr.Instance.GetRankInfo(before);
            RankInfo rankInfo2 = ConfigMgr.Instance.GetRankInfo(after);
            
            // hero.hInfo.group is passed as the gid. The string keys must match the cases in
            // GetHeroPropValue, or that value becomes 0.
            dict.Add("战力", new int[]{ForceScoreCalc(hero.hInfo.group, before, hero.Level), ForceScoreCalc(hero.hInfo.group, after, hero.Level)});
            dict.Add("上限", new int[] { rankInfo1.grade_limit, rankInfo2.grade_limit });
            dict.Add("气海", new int[] { rankInfo1.skill_grade, rankInfo2.skill_grade});
            dict.Add("生命", new int[]{GetHeroPropValue(hero.hInfo.group, before, "生命", hero.Level), GetHeroPropValue(hero.hInfo.group, after, "生命", hero.Level)});
            dict.Add("攻击", new int[]{GetHeroPropValue(hero.hInfo.group, before, "攻击", hero.Level), GetHeroPropValue(hero.hInfo.group, after, "攻击", hero.Level)});
            dict.Add("防御", new int[]{GetHeroPropValue(hero.hInfo.group, before, "防御", hero.Level), GetHeroPropValue(hero.hInfo.group, after, "防御", hero.Level)});
            
            dict.Add("身法", new int[]{GetHeroPropValue(hero.hInfo.group, before, "身法", hero.Level), GetHeroPropValue(hero.hInfo.group, after, "身法", hero.Level)});
            dict.Add("筋骨", new int[] { GetHeroPropValue(hero.hInfo.group, before, "筋骨", hero.Level), GetHeroPropValue(hero.hInfo.group, after, "筋骨", hero.Level) });
            dict.Add("内力", new int[] { GetHeroPropValue(hero.hInfo.group, before, "内力", hero.Level), GetHeroPropValue(hero.hInfo.group, after, "内力", hero.Level) });

            return dict;
        }

        /// <summary>
        /// 升阶属性变化
        /// </summary>
        public static Dictionary<string, int[]> PropChangeBeforeUpgrade(Hero hero) {
            // Each entry is {current, next}.
            Dictionary<string, int[]> dict = new Dictionary<string, int[]>();
            int cur = hero.Quality;
            // Previews the next rank at the hero's current level. GetRankInfo is called for
            // Quality + 1 without a null check.
            int next = cur + 1;
            
            
            RankInfo rankInfo1 = ConfigMgr.Instance.GetRankInfo(cur);
            RankInfo rankInfo2 = ConfigMgr.Instance.GetRankInfo(next);

            dict.Add("战力", new int[]{ForceScoreCalc(hero.hInfo.group, cur, hero.Level), ForceScoreCalc(hero.hInfo.group, next, hero.Level)});
            dict.Add("上限", new int[] { rankInfo1.grade_limit, rankInfo2.grade_limit });
            dict.Add("生命", new int[]{GetHeroPropValue(hero.hInfo.group, cur, "生命", hero.Level), GetHeroPropValue(hero.hInfo.group, next, "生命", hero.Level)});
            dict.Add("攻击", new int[]{GetHeroPropValue(hero.hInfo.group, cur, "攻击", hero.Level), GetHeroPropValue(hero.hInfo.group, next, "攻击", hero.Level)});
            dict.Add("防御", new int[]{GetHeroPropValue(hero.hInfo.group, cur, "防御", hero.Level), GetHeroPropValue(hero.hInfo.group, next, "防御", hero.Level)});
            dict.Add("气海", new int[] { rankInfo1.skill_grade, rankInfo2.skill_grade});
            dict.Add("身法", new int[]{GetHeroPropValue(hero.hInfo.group, cur, "身法", hero.Level), GetHeroPropValue(hero.hInfo.group, next, "身法", hero.Level)});
            dict.Add("筋骨", new int[] { GetHeroPropValue(hero.hInfo.group, cur, "筋骨", hero.Level), GetHeroPropValue(hero.hInfo.group, next, "筋骨", hero.Level) });
            dict.Add("内力", new int[] { GetHeroPropValue(hero.hInfo.group, cur, "内力", hero.Level), GetHeroPropValue(hero.hInfo.group, next, "内力", hero.Level) });
            return dict;
        }

        public static int HeroRankDeltaPropCalc(int gid, int rank1, int rank2, string prop, int level) {
            // Abs makes the rank order irrelevant; for example, 120 and 150 give 30 either way.
            return System.Math.Abs(GetHeroPropValue(gid, rank1, prop, level) - GetHeroPropValue(gid, rank2, prop, level));
        }

        public static int GetHeroPropValue(int gid, int rank, string prop, int level) {
            HeroInfo info = ConfigHelper.GetHeroInfo(gid, rank);
            HeroGradeInfo gInfo = ConfigMgr.Instance.GetHeroGradeInfo(level);
            // A missing hero row gives 0. An unknown prop string also gives 0, because f stays 0
            // when no case matches.
            if (info == null)
                return 0;
            float f = 0;
            switch (prop) {
                case "战力":
                    f = ForceScoreCalc(gid, rank, level);
                    break;
                case "生命":
                    f = info.hp_init + info.hp_grow * gInfo.grow_ratio;
                    break;
                case "攻击":
                    f = info.attack_init + info.attack_grow * gInfo.grow_ratio;
                    break;
                case "防御":
                    f = info.defend_init + info.defend_grow * gInfo.grow_ratio;
                    break;
                case "身法":
                    f = info.agi_init + info.agi_grow * gInfo.grow_ratio;
                    break;
                case "筋骨":
                    f = info.str_init + info.str_grow * gInfo.grow_ratio;
                    break;
                case "内力":
                    f = info.mag_init + info.mag_grow * gInfo.grow_ratio;
                    break;
            }
            return (int)System.Math.Round(f);
        }

        /// <summary>
        /// 装备等品级计算
        /// </summary>
        public static int EquipLevelCalc(int rank, int exp, out int left) {
            left = exp;
            var steps = new List<EquipEnhanceInfo>();
            var dict = ConfigMgr.Instance.GetEquipEnhanceInfos();
            foreach (var o in dict.Values) {
                if (o.rank == rank) {
                    steps.Add(o);
                }
            }
            if (steps.Count == 0)
                return 0;
            // Only rows of the given rank are used, sorted by grade so costs are paid in grade
            // order.
            steps.Sort(delegate(EquipEnhanceInfo a, EquipEnhanceInfo b) { return a.grade.CompareTo(b.grade); });
            for (int i = 0; i < steps.Count; i++) {
                // For example, costs 10/20/30 for grades 1/2/3 with exp 35 pay 10 and 20, then
                // stop at 30 > 5, giving grade 2 and left 5. If every step is paid, the top grade
                // is returned with the remainder.
                if (steps[i].required <= exp) {
                    exp -= steps[i].required;
                }
                else {
                    left = exp;
                    return steps[i].grade - 1;
                }
            }
            left = exp;
            return steps[steps.Count - 1].grade;
        }

        /// <summary>
        /// 真派等级计算
        /// </summary>
        public static int SectLevelCalc(int exp, out int left) {
            left = exp;
            var dict = ConfigMgr.Instance.GetSectGradeInfos();
            // Unlike EquipLevelCalc, these rows are not sorted, so steps are paid in the order the
            // config dictionary yields its values.
            var steps = new List<SectGradeInfo>(dict.Values);
            for (int i = 0; i < steps.Count; i++) {
                // Each step is paid while exp covers it (<=), as for equipment. For example, costs
                // 10/20 with exp 30 give grade 2 with left 0.
                if (steps[i].cost_sect_exp <= exp) {
                    exp -= steps[i].cost_sect_exp;
                }
                else {
                    left = exp;
                    return steps[i].grade - 1;
                }
            }
            left = exp;
            return steps[steps.Count - 1].grade;
        }

        /// <summary>
        /// 英雄装备提升计算
        /// </summary>
        public static DeltaData HeroEquipAddCalc(string prop, Hero hero) {
            if (hero == null)
                return DeltaData.Empty;
            DeltaData data = DeltaData.Empty;
            PlayerData player = hero.GetOwner<PlayerData>();
            // Sums EquipAddCalc over every non-empty equipment key through DeltaData's + operator.
            // A key whose query gives null contributes DeltaData.Empty.
            foreach (string key in hero.Equip.Values) {
                if (string.IsNullOrEmpty(key))
                    continue;
                data += EquipAddCalc((Stuff)player.StuffMgr.Query(key), prop);
            }
            return data;
        }

        /// <summary>
        /// 装备提升计算
        /// </summary>
        public static DeltaData EquipAddCalc(Stuff st, string prop) {
            DeltaData data = DeltaData.Empty;
            if (st != null) {
                var equipInfo = ConfigMgr.Instance.GetEquipPropInfo(st.stInfo.relation);
                int plus = 0;
                int ratio = 0;
                // These keys are English ("hp", "attack", "defence"…), unlike the string keys used
                // by the rank helpers. Any other key leaves plus and ratio at 0.
                switch (prop) {
                    case "hp":
                        plus = equipInfo.add_hp;
                        ratio = equipInfo.add_hp_percent;
                        break;
                    case "attack":
                        plus = equipInfo.add_attack;
                        ratio = equipInfo.add_attack_percent;
                        break;
                    case "defence":
                        plus = equipInfo.add_defend;
                        ratio = equipInfo.add_defend_percent;
                        break;
                    case "str":
                        plus = equipInfo.add_str;
                        ratio = equipInfo.add_str_percent;
                        break;
                    case "agi":
                        plus = equipInfo.add_agi;
                        ratio = equipInfo.add_agi_percent;
                        break;
                    case "mag":
                        plus = equipInfo.add_mag;
                        ratio = equipInfo.add_mag_percent;
                        break;
                }
                // Each level adds 10%. For example, add_hp 50 at level 3 gives 50 × 130 / 100 =
                // 65, and level 0 keeps the table value.
                data.Plus = (int)System.Math.Round(plus * (100 + st.Level * 10) / 100f);
                data.Ratio = (int)System.Math.Round(ratio * (100 + st.Level * 10) / 100f);

            }
            return data;
        }

        /// <summary>
        /// 获取奖励组换行字符串
        /// </summary>
        public static string GetRewardStr(List<Dbase> lst) {
            StringBuilder sb = new StringBuilder();
            int t, quantity, para;
            HeroInfo hInfo = null;
            RankInfo rInfo = null;
            ItemInfo stInfo = null;
            for (int i = 0; i < lst.Count; i++) {
                t = lst[i].QueryInt("type");
                quantity = lst[i].QueryInt("num");
                para = lst[i].QueryInt("para");
                // Type 21 is looked up as a hero and type 22 as an item, each shown as its name
                // inside a color tag taken from its rank row; quantity is not shown for these.
                // Every other type prints its bonus name plus the quantity.
                switch (t) {
                    case 21:
                        hInfo = ConfigMgr.Instance.GetHeroInfo(para);
                        rInfo = ConfigMgr.Instance.GetRankInfo(hInfo.rank);
                        sb.Append(string.Format("<color=#{0}>{1}</color>", rInfo.color, hInfo.name));
                        break;
                    case 22:
                        stInfo = ConfigMgr.Instance.GetItemInfo(para);
                        rInfo = ConfigMgr.Instance.GetRankInfo(stInfo.rank);
                        sb.Append(string.Format("<color=#{0}>{1}</color>", rInfo.color, stInfo.name));

                        break;
                    default:
                        sb.Append(string.Format("{0}+{1}", BonusType.GetBonusName(t), quantity));
                        break;
                }
                // Entries are separated by newlines, with none after the last; an empty list gives
                // an empty string.
                if (i != lst.Count - 1)
                    sb.AppendLine();
            }
            return sb.ToString();
        }

        public static bool HasFreeEquipForHero(PlayerData player, int subtype) {
            // Returns on the first matching piece, so the scan stops early once one is found.
            foreach (Stuff o in player.StuffMgr.Values) {
                // Only unused pieces of the matching sub_type count.
                if (!o.Used && o.stInfo.type == ItemTypeDefine.Equip && o.stInfo.sub_type == subtype)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 是否有可以往该英雄身上装备的武学秘籍
        /// </summary>
        public static bool HasFreeSkillForHero(PlayerData player, Hero hero) {
            
            // Only slots 2 and 3 are checked here. If both are filled, no further skill can be
            // added and the scan is skipped.
            if (hero.HasSkill(2) && hero.HasSkill(3)) {
                return false;
            }
            List<int> list = GetHeroSkillGidList(player, hero);
            int heroType = hero.hInfo.type;
            foreach (Skill o in player.SkillMgr.Values) {
                if (o.priv||o.Used)
                    continue;
                // A skill whose gid is already on the hero is skipped, so an extra copy of an
                // equipped skill does not count. Category 0 fits every hero type; any other
                // category must equal hInfo.type.
                if (list.Contains(o.gid))
                    continue;
                //武器适配
                if (o.Info.category == 0 || o.Info.category == heroType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 试炼条件检查
        /// </summary>
        public static bool CheckTrial(TrialInfo info, int[] skills, out int rCnt, out int prob2, out int prob3, out List<int> catLst) {
            // All out values are assigned before the first return, so callers always receive them
            // even when the check fails.
            rCnt = 0;
            prob2 = 0;
            prob3 = 0;
            catLst = new List<int>();
            if (info == null)
                return false;
            if (skills == null || skills.Length != 3)
                return false;
            // 品级要求
            for (int i = 0; i < skills.Length; i++) {
                // A 0 entry marks an empty slot: it adds no category and no rank count, but it is
                // still passed to the probability calculations below.
                if (skills[i] == 0)
                    continue;
                SkillInfo sInfo = ConfigHelper.GetSkillGroupInfo(skills[i]);
                catLst.Add(sInfo.category);
                RankInfo rInfo = ConfigMgr.Instance.GetRankInfo(sInfo.rank);
                if (rInfo.rank >= info.require_rank) {
                    rCnt = rCnt + 1;
                }
            }
            // Both probabilities are computed before the rank test, so they are filled in even
            // when that test fails. Slots 0–1 use factor 1f and slots 1–2 use 0.8f.
            prob2 = BattleCalc.CalcSkillProb_Gid(skills[0], skills[1], 1f);
            prob3 = BattleCalc.CalcSkillProb_Gid(skills[1], skills[2], 0.8f);
            if (rCnt < info.require_rank_num)
                return false;
            // 类别要求
            List<int> cats = new List<int>(catLst);
            // Required categories are matched as a multiset: each one consumes one matching skill
            // category. For example, required [2, 2] against skill categories [2, 3] fails on the
            // second 2.
            for (int i = 0; i < info.Categories.Count; i++) {
                if (cats.Contains(info.Categories[i])) {
                    cats.Remove(info.Categories[i]);
                }
                else {
                    return false;
                }
            }
            // 概率要求
            if (prob2 < info.require_probability_2)
                return false;
            if (prob3 < info.require_probability_3)
                return false;
            return true;
        }

        /// <summary>
        /// 是否可以阅读金句
        /// </summary>
        public static bool CanReadSlogan(int rank) {
            // Ranks 6 and above may read; anything lower may not.
            return rank >= 6;
        }

        /// <summary>
        /// 是否有可领取的累计登录奖励
        /// </summary>
        public static bool HasSignReward(PlayerData player) {
            for (int i = 1; i <= 7; i++) {
                System.DateTime now = TimeUtil.GetTodayDate();
                System.DateTime startTime = TimeUtil.GetDateTime(player.Profile.RegisterTime);
                int days = TimeUtil.DaysBetweenTwoDateTime(startTime, now, 0);
                // Bit i of Sign (i = 1–7) marks day i as claimed, and day i unlocks once days + 1
                // ≥ i. For example, days = 2 unlocks days 1–3 and returns true if any of bits 1–3
                // is clear. Bit 0 is never tested.
                if (days + 1 >= i && (player.Profile.Sign & (1 << i)) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取物品数量
        /// </summary>
        public static int GetStuffCount(PlayerData player, int id) {
            int cnt = 0;
            // Adds Count across every stack with the id, so split stacks are totalled; an id with
            // no stacks gives 0.
            foreach (Stuff o in player.StuffMgr.Values) {
                if (id == o.id) {
                    cnt += o.Count;
                }
            }
            return cnt;
        }
    }
}
