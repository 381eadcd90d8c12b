/*
 * Parses K-line text into objects. KlineData takes one comma-separated header through SetStockData
 * and gains one DayData per SetDayData call. DayData reads seven semicolon-separated fields of a
 * daily row into MinuteDataColor values, and KlineDataColor reads a name and an integer from a
 * comma-separated pair. Every parser splits with Util.GetNode and returns early on null or empty
 * input, leaving its fields unset.
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    /// <summary>
    /// K线数据
    /// </summary>
    public class KlineData
    {
        public string[] scaleArray
        {
            get;
            set;
        }

        public string scaleVolume
        {
            get;
            set;
        }

        public string maxPrice
        {
            get;
            set;
        }

        public string minPrice
        {
            get;
            set;
        }

        public string maxVolume
        {
            get;
            set;
        }

        /// <summary>
        /// Rows in the order SetDayData was called; IndexRSI reads closePrice from each of them in
        /// this order.
        /// </summary>
        public List<DayData> dayDatas;

        public KlineData()
        {
            dayDatas=new List<DayData>();
            // Always five slots, filled from the first five header pieces by SetStockData.
            scaleArray=new string[5];
        }

        public void SetStockData(string stockData)
        {
            if(stockData==null || stockData.Equals(""))
            {
                return;
            }

            string[] ss = Util.GetNode(stockData, ",");
            // At least nine pieces are needed (five scale labels, then volume scale, max price,
            // min price and max volume); a shorter header changes nothing, so the fields keep
            // their earlier or null values.
            if(ss.Length>8)
            {
                for(int i=0;i<5;i++)
                {
                    scaleArray[i] = ss[i];
                }

                scaleVolume = ss[5];
                maxPrice = ss[6];
                minPrice = ss[7];
                maxVolume = ss[8];
            }
        }

        /// <summary>
        /// Appends on every call, even for an empty or short row, which adds a DayData whose fields
        /// are all null.
        /// </summary>
        public void SetDayData(string data)
        {
            DayData day = new DayData(data);
            dayDatas.Add(day);
        }
    }

    /// <summary>
    /// K线每日数据
    /// </summary>
    public class DayData
    {
        public MinuteDataColor time
        {
            get;
            set;
        }

        public MinuteDataColor openPrice
        {
            get;
            set;
        }

        public MinuteDataColor highPrice
        {
            get;
            set;
        }

        public MinuteDataColor lowPrice
        {
            get;
            set;
        }

        public MinuteDataColor closePrice
        {
            get;
            set;
        }

        public MinuteDataColor volume
        {
            get;
            set;
        }

        public MinuteDataColor infoFlag
        {
            get;
            set;
        }

        public DayData(string data)
        {
            if (data == null || data.Equals(""))
            {
                return;
            }

            // The fields are separated by semicolons; seven fields are read, so a row with fewer
            // parts leaves every price null.
            string[] ss = Util.GetNode(data, ";");
            if(ss.Length>6)
            {
                time = new MinuteDataColor(ss[0]);
                openPrice = new MinuteDataColor(ss[1]);
                highPrice = new MinuteDataColor(ss[2]);
                lowPrice = new MinuteDataColor(ss[3]);
                closePrice = new MinuteDataColor(ss[4]);
                volume = new MinuteDataColor(ss[5]);
                infoFlag = new MinuteDataColor(ss[6]);
            }
        }
    }

    public class KlineDataColor
    {
        public string name
        {
            get;
            set;
        }

        public int color
        {
            get;
            set;
        }
        
        /// <summary>
        /// For example "abc,3" gives name "abc" and color 3; a non-numeric second piece makes
        /// int.Parse throw out of the constructor, and input with fewer than two pieces leaves name
        /// null and color 0.
        /// </summary>
        public KlineDataColor(string str)
        {
            if (str == null || str.Equals(""))
                return;

            string[] ss = Util.GetNode(str, ",");
            if(ss.Length>1)
            {
                name = ss[0];
                color = int.Parse(ss[1]);
            }
        }
    }

}
