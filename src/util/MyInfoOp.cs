/*
 * Static operations on three user lists kept in UserConfig: favourites, subscriptions and
 * frequently used columns. An Add method scans its list for an equal string and appends only when
 * none is found, then returns whether it appended. For favourites and columns it first drops the
 * oldest entry when the list holds more than 50. A Del method removes the first match for each
 * string it is given. Both Add and Del write the whole list back through the matching UserConfig
 * Write method. The Select methods return the UserConfig list directly, with no copy made here.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;

namespace LORVILIA.Code.util
{
    public class MyInfoOp
    {
        /// <summary>
        /// 添加收藏
        /// </summary>
        /// <param name="information"></param>
        /// <returns></returns>
        public static bool AddFavorites(Infomation information)
        {
            bool isAdd = true;
            string saveData = "";
            if (information != null)
            {
                // A favourite is stored as title&datetime&id&type, so a title "A", time "2", id
                // "7" and type "news" give "A&2&7&news". A null information leaves saveData empty,
                // and that empty string is still checked and can be added.
                saveData = information.title + "&" + information.datetime + "&" + information.id + "&" + information.type;
            }
            foreach (string listStr in LORVILIA.Code.config.UserConfig.FAVORLIST)
            {
                if (saveData.Equals(listStr))
                {
                    isAdd = false;
                    break;
                }
            }

            if (isAdd)
            {
                // The check runs before adding. At 51 entries it removes index 0 and then appends,
                // so the count stays at 51; at 50 entries it simply appends to reach 51.
                if (LORVILIA.Code.config.UserConfig.FAVORLIST.Count > 50)
                {
                    LORVILIA.Code.config.UserConfig.FAVORLIST.RemoveAt(0);
                }
                LORVILIA.Code.config.UserConfig.FAVORLIST.Add(saveData);
                // The whole list is rewritten on every successful add.
                LORVILIA.Code.config.UserConfig.WriteFavorites(LORVILIA.Code.config.UserConfig.FAVORLIST);
            }
            return isAdd;
        }

        /// <summary>
        /// 删除收藏
        /// </summary>
        /// <returns>成功返回true，否则返回false</returns>
        public static bool DelFavorites(List<string> delInfo)
        {
            bool isSuccess = false;
            if (delInfo != null)
            {
                foreach (string delString in delInfo)
                {
                    foreach (string listStr in LORVILIA.Code.config.UserConfig.FAVORLIST)
                    {
                        if (delString.Equals(listStr))
                        {
                            // The break after Remove is required. Removing an item invalidates the
                            // foreach enumerator, so the loop would throw on its next step.
                            // Because of the break, only the first equal entry is removed for each
                            // given string.
                            LORVILIA.Code.config.UserConfig.FAVORLIST.Remove(listStr);
                            break;
                        }
                    }
                }
                // The list is written and true is returned whenever delInfo is not null, even if
                // no string matched.
                LORVILIA.Code.config.UserConfig.WriteFavorites(LORVILIA.Code.config.UserConfig.FAVORLIST);
                isSuccess = true;
            }
            else
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 查询收藏
        /// </summary>
        /// <returns> 返回我的收藏列表数据</returns>
        public static List<string> SelectFavorites()
        {
            return LORVILIA.Code.config.UserConfig.FAVORLIST;
        }

        /// <summary>
        /// 添加我的订阅列表数据
        /// </summary>
        /// <param name="subscribeKey">订阅名</param>
        /// <returns></returns>
        public static bool AddSubscribe(string subscribeKey)
        {
            bool isAdd = true;

            foreach (string listStr in LORVILIA.Code.config.UserConfig.SUBSCRIBELIST)
            {
                // Subscriptions are compared by exact string equality. Unlike favourites and
                // columns, this list has no size limit.
                if (subscribeKey.Equals(listStr))
                {
                    isAdd = false;
                    break;
                }
            }

           if (isAdd)
            {
                LORVILIA.Code.config.UserConfig.SUBSCRIBELIST.Add(subscribeKey);
                LORVILIA.Code.config.UserConfig.WriteSubscribe(LORVILIA.Code.config.UserConfig.SUBSCRIBELIST);
            }
            return isAdd;
        }

        /// <summary>
        /// 删除我的订阅数据
        /// </summary>
        /// <param name="delSubscribe">删除的订阅名</param>
        /// <returns></returns>
        public static bool DelSubscribe(List<string> delSubscribe)
        {
            bool isSuccess = false;
            if (delSubscribe != null)
            {
                foreach (string delString in delSubscribe)
                {
                    foreach (string listStr in LORVILIA.Code.config.UserConfig.SUBSCRIBELIST)
                    {
                        if (delString.Equals(listStr))
                        {
                            LORVILIA.Code.config.UserConfig.SUBSCRIBELIST.Remove(listStr);
                            break;
                        }
                    }
                }
                LORVILIA.Code.config.UserConfig.WriteSubscribe(LORVILIA.Code.config.UserConfig.SUBSCRIBELIST);
                isSuccess = true;
            }
            else
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 查询我的订阅列表
        /// </summary>
        /// <returns> 返回我的订阅列表数据</returns>
        public static List<string> SelectSubscribe()
        {
            return LORVILIA.Code.config.UserConfig.SUBSCRIBELIST;
        }

        /// <summary>
        /// 添加常用栏目
        /// </summary>
        /// <param name="column">栏目名称 个股资讯&600881</param>
        /// <returns></returns>
        public static bool AddColumn(string column) {
            bool isAdd = true;

            foreach (string listStr in LORVILIA.Code.config.UserConfig.COLUMNLIST)
            {
                if(column.Equals(listStr))
                {
                    isAdd = false;
                    break;
                }
            }

            if (isAdd)
            {
                // The columns list has the same limit as favourites: an entry is dropped from the
                // front when the count is above 50, so the list stays at 51 entries at most.
                if (LORVILIA.Code.config.UserConfig.COLUMNLIST.Count > 50)
                {
                    LORVILIA.Code.config.UserConfig.COLUMNLIST.RemoveAt(0);
                }
                LORVILIA.Code.config.UserConfig.COLUMNLIST.Add(column);
                LORVILIA.Code.config.UserConfig.WriteColumn(LORVILIA.Code.config.UserConfig.COLUMNLIST);
            }
            return isAdd;
        }

        /// <summary>
        /// 删除常用栏目
        /// </summary>
        /// <returns>成功返回true，否则返回false</returns>
        public static bool DelAddColumn(List<string> delColumn)
        {
            bool isSuccess = false;
            if (delColumn != null)
            {
                foreach (string delString in delColumn)
                {
                    foreach (string listStr in LORVILIA.Code.config.UserConfig.COLUMNLIST)
                    {
                        if (delString.Equals(listStr))
                        {
                            // As with the other Del methods, the break leaves the foreach right
                            // after Remove, which keeps the enumerator from throwing.
                            LORVILIA.Code.config.UserConfig.COLUMNLIST.Remove(listStr);
                            break;
                        }
                    }
                }
                // The list is written even when nothing was removed, and the method reports
                // success for any non-null list.
                LORVILIA.Code.config.UserConfig.WriteColumn(LORVILIA.Code.config.UserConfig.COLUMNLIST);
                isSuccess = true;
            }
            else
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 查询常用栏目
        /// </summary>
        /// <returns> 返回我的常用栏目列表数据</returns>
        public static List<string> SelectAddColumn()
        {
            return LORVILIA.Code.config.UserConfig.COLUMNLIST;
        }
    }
}
