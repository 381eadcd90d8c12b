/*
 * Splits one semicolon-separated row into seven MinuteDataColor values by position, one per
 * property; MlineData.SetMinuteData builds one of these for each row it is given.
 */
using System;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class MinuteData
    {
        public MinuteDataColor minute { get; set; }
        public MinuteDataColor newPrice { get; set; }
        public MinuteDataColor volume { get; set; }
        public MinuteDataColor infoFlag { get; set; }
        public MinuteDataColor priceChange { get; set; }
        public MinuteDataColor priceIncrease { get; set; }
        public MinuteDataColor unit { get; set; }

        public MinuteData(string data)
        {
            if (data == null || data.Equals(""))
            {
                return;
            }
            string[] nodeTemps = Util.GetNode(data, ";");

            // Index 6 is the last part read, so at least seven parts are needed. A shorter row,
            // like a null or empty one, leaves every property null.
            if (nodeTemps.Length > 6)
            {
                this.minute = new MinuteDataColor(nodeTemps[0]);
                this.newPrice = new MinuteDataColor(nodeTemps[1]);
                this.volume = new MinuteDataColor(nodeTemps[2]);
                this.infoFlag = new MinuteDataColor(nodeTemps[3]);
                this.priceChange = new MinuteDataColor(nodeTemps[4]);
                this.priceIncrease = new MinuteDataColor(nodeTemps[5]);
                this.unit = new MinuteDataColor(nodeTemps[6]);
            }
        }
    }
}
