/*
 * Builds a Battle from two id lists: each id becomes a BattleHeroData loaded from an NPC config
 * row or from one of the player's heroes, then tagged with its camp (1 left, 2 right), the owning
 * battle and its place in the team. An unknown id on either side throws, so no partly built battle
 * is returned.
 */
using System;
using System.Collections.Generic;
using Game.Config;

namespace DraroTia.Battle
{
    public static class BattleMgr
    {
        /// <summary>
        /// A battle between two teams, each a list of NPC ids (NpcInfo) or of the player's hero
        /// tokens, with a fresh report. Call RunBattle on it.
        /// </summary>
        public static Battle NewBattle(PlayerData player, List<string> leftIds, List<string> rightIds, bool leftIsNpc, bool rightIsNpc)
        {
            Battle bat = new Battle();
            bat.report = new BattleReport();
            bat.l_isNpc = leftIsNpc ? 1 : 0;
            bat.r_isNpc = rightIsNpc ? 1 : 0;
            AddTeam(bat, bat.lstLeftHero, 1, player, leftIds, leftIsNpc);
            AddTeam(bat, bat.lstRightHero, 2, player, rightIds, rightIsNpc);
            return bat;
        }

        private static void AddTeam(Battle bat, List<BattleHeroData> team, int camp, PlayerData player, List<string> ids, bool isNpc)
        {
            // A null list leaves that team empty rather than failing.
            if (ids == null)
            {
                return;
            }
            foreach (string id in ids)
            {
                BattleHeroData bh;
                if (isNpc)
                {
                    // NPC ids must be numeric: a non-numeric id throws from int.Parse before any
                    // config lookup.
                    NpcInfo npc = ConfigMgr.Instance.GetNpcInfo(int.Parse(id));
                    if (npc == null)
                    {
                        throw new Exception(string.Format("找不到怪物配置信息{0}", id));
                    }
                    bh = new BattleHeroData(int.Parse(id));
                    bh.LoadNpcProper(npc.fight_id);
                }
                else
                {
                    Hero hero = player.HeroMgr.Query(id) as Hero;
                    if (hero == null)
                    {
                        throw new Exception(string.Format("找不到英雄 {0}", id));
                    }
                    bh = new BattleHeroData(hero.id);
                    bh.LoadHeroProper(player, hero);
                }
                bh.camp = camp;
                bh.isNpc = isNpc;
                bh.Owner = bat;
                // The team's count before the add gives each hero's position, so ids ["7","9"] get
                // indexes 0 and 1.
                bh.index = team.Count;
                team.Add(bh);
            }
        }
    }
}
