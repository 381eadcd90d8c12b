/*
 * Holds a news column's name, type and ad text, and builds a list of MinuteDataColor records from
 * one delimited string, one record for each piece Util.GetNode returns for the ';' separator.
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class NewsColumn
    {
        public String name { get; set; }
        public String type { get; set; }
        public String ad { get; set; }

        public NewsColumn() { }

        public NewsColumn(String name,String type,String ad)
        {
            this.name = name;
            this.type = type;
            this.ad = ad;
        }
    }


    public class BargainDetailObj //一般交易详情
    {

        public List<MinuteDataColor> dataList;


        public BargainDetailObj()
        {
            this.dataList = new List<MinuteDataColor>();
        }

        public void SetData(String data)
        {
            // Null or empty input leaves dataList unchanged; otherwise each call appends, so a
            // second SetData call keeps the records added earlier.
            if (data == null || data.Equals(""))
            {
                return;
            }
            String[] nodeList = Util.GetNode(data, ";");

            foreach (String item in nodeList)
            {
                MinuteDataColor obj = new MinuteDataColor(item);
                this.dataList.Add(obj);
            }
        }
    }

    
}
