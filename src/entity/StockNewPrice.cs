/*
 * Turns a title string and a data string into a list of StockPriceData items. SetTitle and SetData
 * store the raw strings, and GetData splits them with Util.GetNode, pairs titles with data rows by
 * position and lets each item parse its own row. Each StockPriceData takes its name from a title
 * and reads a value and an integer color from its row.
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class StockNewPrice
    {
        String title;
        String data;
        List<StockPriceData> stockPriceList;
        public StockNewPrice()
        { }
        public void SetTitle(String title)
        {
            this.title = title;
        }
        public void SetData(String data)
        {
            this.data = data;
        }
        public List<StockPriceData> GetData()
        {
            // A new list is built on every call, so the result follows the latest SetTitle and
            // SetData.
            stockPriceList = new List<StockPriceData>();
            // Without a title the returned list stays empty. If GetNode gives three titles and two
            // rows, two items are built.
            if (title != null)
             {
                 String[] titles = LORVILIA.Code.util.Util.GetNode(this.title, ",");
                 String[] datas = LORVILIA.Code.util.Util.GetNode(this.data, ";");
                 // Takes the shorter of the two lengths, so a title or row without its partner is
                 // left out.
                 int length = datas.Length < titles.Length ? datas.Length : titles.Length;//谁的长度更短 则用谁的长度方便循环
                 for (int i = 0; i < length; i++)
                 {
                     StockPriceData stockPriceData = new StockPriceData(titles[i]);
                     stockPriceData.SetData(datas[i]);
                     stockPriceList.Add(stockPriceData);
                 }
             }
            return stockPriceList;
        }
    }
    public class StockPriceData
    {
        public string name { get; set; }
        public string value { get; set; }
        public int color { get; set; }
        public StockPriceData(string name)
        {
            this.name = name;
        }
        public void SetData(string data)
        {
            if (data != null)
            {
                string[] datas = LORVILIA.Code.util.Util.GetNode(data, ",");
                // A row that does not give exactly two pieces leaves value null and color 0. A
                // non-numeric color makes Int32.Parse throw.
                if (datas.Length == 2)
                {
                    this.value = datas[0];
                    color = Int32.Parse(datas[1]);
                }
            }
        }
    }
}
