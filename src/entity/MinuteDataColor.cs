/*
 * Builds a name and integer color from one string split by Util.GetNode; null or empty input, or
 * fewer than two pieces, leaves name null and color 0, and a non-numeric second piece makes
 * int.Parse throw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class MinuteDataColor
    {
        public String name { get; set; }
        public int color { get; set; }
        
        public MinuteDataColor(String str)
        {
            if (str == null || str.Equals("")) return;
            String[] strr = Util.GetNode(str,",");
            if(strr.Length>1)
            {
                name = strr[0];
                color = int.Parse(strr[1]);
            }
        }
    }
}
