/*
 * Static helpers. GetNode splits a string on a separator, and ParseVar parses "key=value&..." text
 * into a two-column array. IsIp checks that a host:port string starts with a dotted IPv4 address.
 * AdToURL and URLToAd swap & and * in both directions. GetColorByID maps a colour id to a Color,
 * and the colours for ids 1 and 2 swap according to a user setting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using LORVILIA.Code.entity;
using LORVILIA.Code.view;
using System.Text.RegularExpressions;
using LORVILIA.Code.config;

namespace LORVILIA.Code.util
{
    public class Util
    {
        public static bool isDebug = true;

        public static void D(Object val)
        {
            if (isDebug)
            {

            }
        }

        /// <summary>
        /// 按分隔符拆分字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="splid"></param>
        /// <returns></returns>
        public static string[] GetNode(string str, string splid)
        {
            if (str == null || str.Length == 0) {
                return null;
            }
            // Only one trailing separator is removed, so "a&b&" splits to ["a","b"] with no empty
            // last element, while "a&b&&" still ends with an empty element.
            if (str.EndsWith(splid))
            {
                str = str.Substring(0, str.Length - splid.Length);
            }
            // Split treats each character of splid as its own separator, so a separator with
            // several characters splits on any one of them, while the trim above matches the whole
            // string.
            String[] strs = str.Split(splid.ToCharArray());
            return strs;
        }

        public static String[,] ParseVar(String url) 
        {
            String[] vs = GetNode(url, "&");
            // GetNode returns null for an empty url, which gives no pairs.
            if (vs == null)
            {
                return null;
            }
            String[,] strs = new String[vs.Length, 2];
            for (int i = 0; i < vs.Length; i++)
            {
                String key;
                String name;
                // An "=" must come after at least one character to count. "a=b=c" gives key "a"
                // and value "b=c", while "=x" gives key "=x" and an empty value.
                if (vs[i].IndexOf("=") > 0)
                {
                    key = vs[i].Substring(0, vs[i].IndexOf("="));
                    name = vs[i].Substring(vs[i].IndexOf("=") + 1);
                }
                else
                {
                    key = vs[i];
                    name = "";
                }
                strs[i, 0] = key;
                strs[i, 1] = name;
            }
            return strs;
        }
        /// <summary>
        /// IP地址合法性
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static bool IsIp(string ipAddress)
        {
            bool flag = false;
            if (!ipAddress.Equals("") && ipAddress.IndexOf(':') != -1)
            {
                ipAddress = ipAddress.Split(':')[0];
                string ip = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
                Regex reChk = new Regex(ip);
                flag = reChk.IsMatch(ipAddress);
            }
            return flag;
        }

        public static string AdToURL(string ad) {
            if (ad == null || ad.Equals("")) return "";
            // Turns "a=1&b=2" into "a=1*b=2", so the & signs cannot split a url query. URLToAd
            // reverses this exactly only when the address held no "*" to begin with.
            string udl=ad.Replace("&","*");
            return udl;
        }

        public static string URLToAd(string url) { 
             if (url == null || url.Equals("")) return "";
            string ad=url.Replace("*","&");
            return ad;
        }

        /// <summary>
        /// 根据ID得到颜色
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Color GetColorByID(int id)
        {
            IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;
            Color reColor = Colors.White;
            // Id 1 gives red and id 2 gives green, and the two swap when UserConfig.KLINE_COLOR is
            // 2. Ids 4, 5 and 6 give black, yellow and blue, and every other id, 3 included, gives
            // white.
            switch (id)
            {
                case 1:
                    reColor = Colors.Red;
                    if (UserConfig.KLINE_COLOR == 2) {
                        reColor = Colors.Green;
                    }
                    break;
                case 2:
                    reColor = Colors.Green;
                    if (UserConfig.KLINE_COLOR == 2)
                    {
                        reColor = Colors.Red;
                    }
                    break;
                case 4:
                    reColor = Colors.Black;
                    break;
                case 5:
                    reColor = Colors.Yellow;
                    break;
                case 6:
                    reColor = Colors.Blue;
                    break;
            }
            return reColor;
        }


         
    }
}
