/*
 * Requests one page of a sorted stock list and returns it as a SortStockArray through a callback.
 * Either Run overload passes a URL to the inherited Start. GetRes then walks sendRequest.recXml
 * once and fills the array from whichever sortstr, l, pre, nxt and total elements it meets, in the
 * order they appear. The callback is invoked after the walk, with an unfilled SortStockArray if no
 * XML was received. Element and attribute names are matched in lower case.
 */
using System;
using System.Xml;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.service.stock
{
    public class SortStockListServer : BaseServer
    {
        public BackFun m_backFun;
        public SortStockListServer(BackFun backFun)
        {
            this.m_backFun = backFun;
        }
        /// <summary>
        /// Uses the given URL as is, with no query parameters added.
        /// </summary>
        public void Run(string strUrl)
        {
            Start(strUrl);
        }
        public void Run(int type, int sort, int flag, int pg, int pNum)
        {
            // With type 1, sort 2, flag 0, pg 1 and pNum 20, the text appended is
            // StockType=1&SortType=2&SortDirect=0&PG=1&pNum=20.
            string strUrl = ConfigStr.SORT_STOCK_LIST_URL + "StockType="+type+"&SortType=" + sort + "&SortDirect=" + flag+"&PG="+pg+"&pNum="+pNum;
            Start(strUrl);
        }
        protected override void GetRes()
        {
            XmlReader reader = sendRequest.recXml;
            SortStockArray sortStockArray = new SortStockArray();
            if (reader != null)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string nodeName = reader.Name;
                        if ("sortstr".Equals(nodeName.ToLower()))
                        {
                            // Moves forward to the first text node and keeps it as the title line;
                            // the loop stops there, so any later text in that element is not read
                            // here. An empty sortstr gives no title.
                            while (!reader.IsEmptyElement && reader.Read() && reader.NodeType != XmlNodeType.EndElement)
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    sortStockArray.SetTitle(reader.Value);
                                    break;
                                }
                            }
                        }
                        else if ("l".Equals(nodeName.ToLower()))
                        {
                            // Each l element leads to one SetData call with the first text node
                            // that follows, so rows reach SortStockArray in document order.
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    sortStockArray.SetData(reader.Value);
                                    break;
                                }
                            }
                        }
                        else if ("pre".Equals(nodeName.ToLower()))
                        {
                            // Fills preFlag, preFirstNum, preLastNum and preAd. A non-numeric
                            // flag, pfn or pln makes Int32.Parse throw, and the exception leaves
                            // GetRes before the callback runs.
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("flag".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.preFlag = Int32.Parse(reader.Value);
                                }
                                else if ("pfn".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.preFirstNum = Int32.Parse(reader.Value);
                                }
                                else if ("pln".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.preLastNum = Int32.Parse(reader.Value);
                                }
                                else if ("pread".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.preAd = reader.Value;
                                }
                            }
                        }
                        else if ("nxt".Equals(nodeName.ToLower()))
                        {
                            // Same pattern as pre, filling the nxt fields from flag, nfn, nln and
                            // nxtad.
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("flag".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.nxtFlag = Int32.Parse(reader.Value);
                                }
                                else if ("nfn".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.nxtFirstNum = Int32.Parse(reader.Value);
                                }
                                else if ("nln".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.nxtLastNum = Int32.Parse(reader.Value);
                                }
                                else if ("nxtad".Equals(reader.Name.ToLower()))
                                {
                                    sortStockArray.nxtAd = reader.Value;
                                }
                            }
                        }
                        else if ("total".Equals(nodeName.ToLower()))
                        {
                            // Only the first attribute is checked, so num must be the first
                            // attribute of total for totalNum to be set.
                            reader.MoveToAttribute(0);
                            if ("num".Equals(reader.Name.ToLower()))
                            {
                                sortStockArray.totalNum = Int32.Parse(reader.Value);
                            }
                        }
                    }
                }
                reader.Close();
            }
            // Runs after the reader is closed, so the receiver never sees an open reader.
            m_backFun(sortStockArray);
        }
    /// <summary>
    /// Declared at namespace level, so code refers to it as LORVILIA.Code.service.stock.BackFun
    /// rather than through the class.
    /// </summary>
    public delegate void BackFun(SortStockArray sortStockArray);
}
}
