/*
 * Turns delimited strings into a table: SetTitle fills the column headings from a comma-separated
 * string, and each SetData call appends one DataArray row whose cells pair a value with a colour.
 * A row string is split on ';' into cells and each cell on ',' into value and colour, so data[k]
 * and color[k] always describe the same cell.
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class StockArray
    {
        //标题数组
        public String[] titleList { get; set; }
        //数据数组
        public List<DataArray> dataList { get; set; }
        //分页标志 默认为一页
        //  1 不分页
        //  0 分页
        public int moreFlag { get; set; }

        public StockArray()
        {
            this.moreFlag = 1;
            this.dataList = new List<DataArray>();
        }

        public void SetTitle(String strTitle)
        {
            if (strTitle != null && !"".Equals(strTitle))
            {
                // Drops one trailing comma so Split does not produce an empty last title, e.g.
                // "Name,Code," becomes {"Name","Code"}; null or empty input leaves titleList as it
                // was.
                if (strTitle.LastIndexOf(",") == strTitle.Length - 1)
                {
                    strTitle = strTitle.Substring(0, strTitle.Length - 1);
                }
                this.titleList = strTitle.Split(',');
            }
        }

        public void SetData(String strData)
        {

            this.dataList.Add(new DataArray(strData));
        }

    }

    public class DataArray
    {
        // 数据集
        public List<String> data { get; set; }
        // 颜色集 对应每个数据颜色
        public List<String> color { get; set; }
        
        public DataArray(String strData)
        {
            this.data = new List<string>();
            this.color = new List<string>();

            if (strData != null && !"".Equals(strData))
            {
                String[] listFirstTemp = Util.GetNode(strData, ";");

                for (int i = 0; i < listFirstTemp.Length; i++)
                {
                    if (listFirstTemp[i] != null && !"".Equals(listFirstTemp[i]))
                    {
                        String[] temp = Util.GetNode(listFirstTemp[i], ",");

                        // Cells with fewer than two parts are skipped, so a row can hold fewer
                        // cells than its ';' pieces; parts after the second are ignored.
                        if (temp.Length > 1)
                        {
                            this.data.Add(temp[0]);
                            this.color.Add(temp[1]);
                        }
                    }
                }
            }
            
        }

       

    }
}
