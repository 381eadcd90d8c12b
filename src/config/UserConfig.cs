/*
 * Holds the user's settings in static fields and persists each one as a string under a fixed key
 * in IsolatedStorageSettings.ApplicationSettings. LoadConfig reads every key at page start; a
 * missing refresh or K-line colour key is written back with its default, and list keys are split
 * on '#' or '@' with empty pieces dropped. The Write methods store the joined string, and
 * WriteRefresh, WriteKLineColor and WriteToken also update their static field. SystemReset wipes
 * every stored key and rewrites the defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Windows.Controls;

namespace LORVILIA.Code.config
{
    /// <summary>
    /// 用户信息和配置
    /// </summary>
    public class UserConfig
    {
        /// <summary>
        /// Seconds between automatic reloads; DepthDataDetailPage starts its refresh thread only
        /// when this is above zero and sleeps for this value times 1000 milliseconds.
        /// </summary>
        public static int AUTO_REFRESH = 30;                        //自动刷新时间

        public static int KLINE_COLOR = 1;                          //K线颜色配置

        public static string TOKEN = "";                            //token

        public static List<string> FAVORLIST = new List<string>(); //收藏股票

        public static List<string> SUBSCRIBELIST = new List<string>();  //订阅栏目

        public static List<string> COLUMNLIST = new List<string>();     //个性化栏目

        /// <summary>
        /// 记载配置，页面启动时加载
        /// </summary>
        public static void LoadConfig()
        {
            IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
            string str = "";
            // A stored value that fails int.Parse falls back to 30 in memory but stays unchanged
            // in storage.
            if (userInfo.TryGetValue<string>("autoRefresh", out str))
            {
                try
                {
                    AUTO_REFRESH = int.Parse(str);
                }
                catch (Exception)
                {
                    AUTO_REFRESH = 30;
                }
            }
            else
            {
                AUTO_REFRESH = 30;
                // Writing the default back means the next start finds the key and takes the parse
                // branch.
                WriteRefresh(30);
            }

            string str1 = "";
            if (userInfo.TryGetValue<string>("kLineColor", out str1))
            {
                try
                {
                    KLINE_COLOR = int.Parse(str1);
                }
                catch (Exception)
                {
                    KLINE_COLOR = 1;
                }
            }
            else
            {
                KLINE_COLOR = 1;
                WriteKLineColor(1);
            }

            string str2 = "";
            if (userInfo.TryGetValue<string>("token", out str2))
            {
                TOKEN = str2;
            }
            else
            {
                TOKEN = "";
            }

            string str3 = "";
            // Items are stored with a trailing '#', so "600000#000001#" splits into three pieces
            // and the empty last one is dropped, leaving two codes; the pieces are added to the
            // existing list without clearing it, so loading again would append them a second time.
            if (userInfo.TryGetValue<string>("favorites", out str3))
            {
                string[] ss = str3.Split('#');
                for(int i=0;i<ss.Length;i++)
                {
                    if(!ss[i].Equals(""))
                    {
                        FAVORLIST.Add(ss[i]);
                    }
                }
            }

            string str4 = "";
            if (userInfo.TryGetValue<string>("subscribe", out str4))
            {
                string[] ss = str4.Split('#');
                for (int i = 0; i < ss.Length; i++)
                {
                    if (!ss[i].Equals(""))
                    {
                        SUBSCRIBELIST.Add(ss[i]);
                    }
                }
            }

            string str5 = "";
            if (userInfo.TryGetValue<string>("column", out str5))
            {
                // Columns and top-browse codes use '@' rather than '#' as the separator, matching
                // WriteColumn and WriteTopBrowse.
                string[] ss = str5.Split('@');
                for (int i = 0; i < ss.Length; i++)
                {
                    if (!ss[i].Equals(""))
                    {
                        COLUMNLIST.Add(ss[i]);
                    }
                }
            }

            string str6="";
            if(userInfo.TryGetValue<string>("topbrowse", out str6))
            {
                string[] ss = str6.Split('@');
                for(int i=0;i<ss.Length;i++)
                {
                    if(!ss[i].Equals(""))
                    {
                        // These codes are what MyStockInfoServer.Run(4) joins into its request
                        // URL.
                        Config.TOP_BROWSE_STOCK_LIST.Add(ss[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 记录刷新时间
        /// </summary>
        /// <param name="seconds"></param>
        public static void WriteRefresh(int seconds)
        {
            AUTO_REFRESH = seconds;
            string str = seconds.ToString();
            IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
            userInfo["autoRefresh"] = str;
        }

        /// <summary>
        /// 记录K线颜色选择
        /// </summary>
        /// <param name="type"></param>
        public static void WriteKLineColor(int type)
        {
            KLINE_COLOR = type;
            string str = type.ToString();
            IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
            userInfo["kLineColor"] = str;
        }

        /// <summary>
        /// A null token is ignored; an empty string is stored, which SystemReset uses so the token
        /// key still exists after a reset.
        /// </summary>
        public static void WriteToken(string token)
        {
            if(token!=null)
            {
                TOKEN = token;
                IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
                userInfo["token"] = token;
            }
            
        }

        /// <summary>
        /// Each item is followed by '#', so ["A","B"] is stored as "A#B#"; an item that contains
        /// '#' would come back as two items on load. This stores the string only and leaves
        /// FAVORLIST as it is, and a null list writes nothing.
        /// </summary>
        public static void WriteFavorites(List<string> favorList)
        {
            if(favorList!=null)
            {
                string str = "";
                for(int i=0;i<favorList.Count;i++)
                {
                    str = str + favorList[i] + "#";
                }
                IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
                userInfo["favorites"] =str;
            }
        }

        public static void WriteSubscribe(List<string> subscribeList)
        {
            if(subscribeList!=null)
            {
                string str = "";
                for (int i = 0; i < subscribeList.Count; i++)
                {
                    str = str + subscribeList[i] + "#";
                }
                IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
                userInfo["subscribe"] = str;
            }
        }

        /// <summary>
        /// Same layout as WriteFavorites but with '@' after each item, as LoadConfig expects for
        /// the column key.
        /// </summary>
        public static void WriteColumn(List<string> columnList)
        {
            if(columnList!=null)
            {
                string str = "";
                for (int i = 0; i < columnList.Count; i++)
                {
                    str = str + columnList[i] + "@";
                }
                IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
                userInfo["column"] = str;
            }
        }

        public static void WriteTopBrowse(List<string> topBrowseList)
        {
            if(topBrowseList!=null)
            {
                string str ="";
                for(int i=0;i<topBrowseList.Count;i++)
                {
                    str = str + topBrowseList[i] + "@";
                }
                IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
                userInfo["topbrowse"] = str;
            }
        }

        /// <summary>
        /// Clear removes every key, including favorites, subscriptions and columns; the three Write
        /// calls then restore the refresh, colour and token keys, and the lists are replaced with
        /// new empty instances, so code still holding the old list objects keeps their contents.
        /// </summary>
        public static void SystemReset()
        {
            IsolatedStorageSettings userInfo = IsolatedStorageSettings.ApplicationSettings;
            userInfo.Clear();

            WriteKLineColor(1);
            WriteRefresh(30);

            WriteToken("");

            FAVORLIST=new List<string>();
            SUBSCRIBELIST=new List<string>();
            COLUMNLIST=new List<string>();
        }
    }
}
