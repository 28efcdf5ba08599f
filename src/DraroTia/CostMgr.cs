/*
 * Sends a currency cost request to the matching CostFunc by its integer type code. One shared
 * instance, built during static initialization, holds a handler for each code from 1 to 11. Check
 * and Cost look up the code and hand the call to that handler.
 */
using System.Collections.Generic;

namespace DraroTia
{
    public class CostMgr
    {
        public static CostMgr Instance = new CostMgr();
        private Dictionary<int,CostFunc> dic = new Dictionary<int, CostFunc>();
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so two handlers with the same FuncType would
        /// make this constructor fail.
        /// </summary>
        private CostMgr()
        {
            CostFunc func = new CostGemFunc();
            dic.Add(func.FuncType, func);

            func = new CostFriendShipFunc();
            dic.Add(func.FuncType, func);

            func = new CostMoneyFunc();
            dic.Add(func.FuncType, func);

            func = new CostPrestigeFunc();
            dic.Add(func.FuncType, func);

            func = new CostSectExpFunc();
            dic.Add(func.FuncType, func);

            func = new CostHeroExpFunc();
            dic.Add(func.FuncType, func);

            func = new CostSoulFunc();
            dic.Add(func.FuncType, func);

            func = new CostDisbandCoinFunc();
            dic.Add(func.FuncType, func);

            func = new CostGuildCoinFunc();
            dic.Add(func.FuncType, func);

            func = new CostPuzzleCoinFunc();
            dic.Add(func.FuncType, func);

            func = new CostPvpCoinFunc();
            dic.Add(func.FuncType, func);
        }

        public string Check(PlayerData player,int type,int num)
        {
            CostFunc func;
            if (dic.TryGetValue(type, out func))
            {
                return func.Check(player,num);
            }
            // An unregistered type code gets a non-empty message, so callers treat it the same as
            // a shortfall.
            return "没有该类型的货币";
        }

        /// <summary>
        /// An unknown code does nothing here. Cost never calls Check, so a shortfall is only
        /// refused if the caller runs Check first.
        /// </summary>
        public void Cost(PlayerData player,int type,int num)
        {
            CostFunc func;
            if (dic.TryGetValue(type, out func))
            {
                func.Cost(player,num);
            }
        }
    }
}
