/*
 * Static helpers that keep two shared lists current: Config.MYSTOCKLIST, the user's own stock IDs,
 * and Config.TOP_BROWSE_STOCK_LIST, recently viewed IDs. IsMyStock is the membership test that
 * AddMyStock and RemoveMyStock rely on, so changes made through here add no duplicate ID. Removing
 * an ID also drops its row from Config.MYSTOCKARRAY.dataList. The browse list keeps the most
 * recently viewed ID last and holds at most 15.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LORVILIA.Code.config;

namespace LORVILIA.Code.util
{
    public class MyStockOp
    {
        /// <summary>
        /// 添加自选股
        /// </summary>
        /// <param name="stockID">股票编号</param>
        /// <returns></returns>
        public static bool AddMyStock(string stockID)
        {
            // Returns false and changes nothing when the ID is already listed.
            if (!IsMyStock(stockID))
            {
                Config.MYSTOCKLIST.Add(stockID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除自选股
        /// </summary>
        /// <param name="stockID">股票编号</param>
        /// <returns></returns>
        public static bool RemoveMyStock(string stockID)
        {
            if (IsMyStock(stockID))
            {
                Config.MYSTOCKLIST.Remove(stockID);
                //清除全局服务器自选股列表数据
                for (int i = 0; i < Config.MYSTOCKARRAY.dataList.Count; i++)
                {
                    // A row matches when its first data cell equals the ID, and only the first
                    // matching row is removed.
                    if (Config.MYSTOCKARRAY.dataList[i].data[0].Equals(stockID))
                    {
                        Config.MYSTOCKARRAY.dataList.RemoveAt(i);
                        break;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 自选股列表
        /// </summary>
        /// <param name="stockID">股票编号</param>
        /// <returns></returns>
        public static bool IsMyStock(string stockID)
        {
            if (stockID == null)
            {
                return false;
            }
            // A linear scan using case-sensitive string equality.
            foreach (string str in Config.MYSTOCKLIST)
            {
                if (stockID.Equals(str))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 添加浏览记录
        /// </summary>
        /// <param name="stockID">股票编号</param>
        public static void AddTopBrowseStockList(string stockID)
        {
            // Removing first moves a viewed-again ID to the end instead of adding a second copy.
            // For example, with 15 entries and a new ID, index 0 (the oldest) is dropped and the
            // count stays 15. With an ID already present, the count falls to 14, so nothing is
            // evicted.
            Config.TOP_BROWSE_STOCK_LIST.Remove(stockID);
            if (Config.TOP_BROWSE_STOCK_LIST.Count >= 15)
            {
                Config.TOP_BROWSE_STOCK_LIST.RemoveAt(0);
            }
            Config.TOP_BROWSE_STOCK_LIST.Add(stockID);

        }
    }
}
