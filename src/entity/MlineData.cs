/*
 * Holds one stock's minute chart. A comma-separated header fills the name, the three times, the
 * data count and the price scale, and each row added afterwards becomes a MinuteData kept in
 * arrival order. The constructor creates the list and the two-slot arrays that SetStockData writes
 * into.
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class MlineData
    {

        public string code { get; set; }
        public string name { get; set; }
        public string openTime { get; set; }
        public string midTime { get; set; }
        public string closeTime { get; set; }
        public int totalData { get; set; }//X方向数据
        public string[] upPriceArray { get; set; }//上部价格
        public string midScale { get; set; }//中总价，价格
        public string[] downPriceArray { get; set; }//下部涨幅
        public string maxVolume { get; set; }

        public List<MinuteData> minuteDatas = null;

        public MlineData()
        {
            minuteDatas = new List<MinuteData>();
            this.upPriceArray = new string[2];
            this.downPriceArray = new string[2];
        }

        public void SetStockData(string stockData)
        {
            if (stockData == null || stockData.Equals(""))
            {
                return;
            }
            string[] nodeTemps = Util.GetNode(stockData, ",");

            // Part 10 is read for maxVolume, so at least eleven parts are needed; with fewer,
            // nothing is set. A non-numeric part 4 makes int.Parse throw.
            if (nodeTemps.Length > 10)
            {
                this.name = nodeTemps[0];
                this.openTime = nodeTemps[1];
                this.midTime = nodeTemps[2];
                this.closeTime = nodeTemps[3];
                this.totalData = int.Parse(nodeTemps[4]);
                // Parts 5 to 9 are split by i: at i 0 and 1, parts 5 and 6 go to downPriceArray[0]
                // and [1]; at i 2, part 7 goes to midScale; at i 3 and 4, parts 8 and 9 go to
                // upPriceArray[0] and [1].
                for (int i = 0; i < 5; i++)
                {
                    if (i < 2)
                    {
                        downPriceArray[i] = nodeTemps[i + 5];
                    }
                    else if (i == 2)
                    {
                        midScale = nodeTemps[i + 5];
                    }
                    else
                    {
                        upPriceArray[i - 3] = nodeTemps[i + 5];
                    }
                }
                maxVolume = nodeTemps[10];

            }
        }

        /// <summary>
        /// An empty row is still appended, as a MinuteData whose properties are all null.
        /// </summary>
        public void SetMinuteData(string data)
        {
            MinuteData minuteDataTemp = new MinuteData(data);
            minuteDatas.Add(minuteDataTemp);
        }
    }
}
