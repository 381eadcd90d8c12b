/*
 * Runs stock search and suggestion requests and parses the XML reply into a SearchStock. Each item
 * becomes a Message holding its stockid attribute and its first text. The pre and nxt attributes
 * fill the paging fields, and the total element's num fills totalNum. Names are compared after
 * ToLower, so element and attribute case does not matter. The callback runs after parsing even
 * when no XML arrived, in which case it gets an empty result with zero paging fields.
 */
using System;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using System.Xml;

namespace LORVILIA.Code.service.stock
{
    /// <summary>
    /// 股票搜索和联想输入接口通讯类
    /// </summary>
    public class SearchStockServer:BaseServer
    {
        public delegate void BackFun(SearchStock searchStock);

        public BackFun m_backFun;

        public SearchStockServer(BackFun backFun)
        {
            m_backFun = backFun;
        }

        public void Run(string key, string range)
        {
            // key and range are appended as given with no escaping, so callers must pass text that
            // is already valid inside a query string.
            string url = ConfigStr.SER_INFOLIST_URL + "Type=0&key=" + key + "&range=" + range;
            Start(url);
        }

        public void Run(string url)
        {
            Start(url);
        }

        protected override void GetRes()
        {
            XmlReader reader = sendRequest.recXml;
            SearchStock searchStock = new SearchStock();

            if(reader!=null)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string strName = reader.Name;
                        if ("item".Equals(strName.ToLower()))
                        {
                            Message sm = new Message();
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("stockid".Equals(reader.Name.ToLower()))
                                {
                                    sm.code = reader.Value;
                                }
                            }

                            // The item's text is its first text node; an item with no text has
                            // no message.
                            reader.MoveToElement();
                            // IsEmptyElement is tested first so that for <item/> the loop never
                            // reads into the next element, and the EndElement test stops at
                            // </item> when the item has no text.
                            while (!reader.IsEmptyElement && reader.Read() && reader.NodeType != XmlNodeType.EndElement)
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    sm.msg = reader.Value;
                                    break;
                                }
                            }

                            searchStock.stockList.Add(sm);
                        }
                        else if ("pre".Equals(strName.ToLower()))
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("flag".Equals(reader.Name.ToLower()))
                                {
                                    // Every numeric paging attribute goes through int.Parse, so a
                                    // non-numeric value throws out of GetRes before the callback
                                    // and before the reader is closed.
                                    searchStock.preFlag = int.Parse(reader.Value);
                                }
                                else if ("pfn".Equals(reader.Name.ToLower()))
                                {
                                    searchStock.preFirstNum = int.Parse(reader.Value);
                                }
                                else if ("pln".Equals(reader.Name.ToLower()))
                                {
                                    searchStock.preLastNum = int.Parse(reader.Value);
                                }
                                else if ("pread".Equals(reader.Name.ToLower()))
                                {
                                    searchStock.preAd = reader.Value;
                                }
                            }
                        }
                        else if ("nxt".Equals(strName.ToLower()))
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("flag".Equals(reader.Name.ToLower()))
                                {
                                    searchStock.nxtFlag = int.Parse(reader.Value);
                                }
                                else if ("nfn".Equals(reader.Name.ToLower()))
                                {
                                    searchStock.nxtFirstNum = int.Parse(reader.Value);
                                }
                                else if ("nln".Equals(reader.Name.ToLower()))
                                {
                                    searchStock.nxtLastNum = int.Parse(reader.Value);
                                }
                                else if ("nxtad".Equals(reader.Name.ToLower()))
                                {
                                    searchStock.nxtAd = reader.Value;
                                }
                            }
                        }
                        else if ("total".Equals(strName.ToLower()))
                        {
                            // Only the first attribute is examined, so totalNum is set only when
                            // num comes first on the total element; otherwise it stays 0.
                            reader.MoveToAttribute(0);
                            if ("num".Equals(reader.Name.ToLower()))
                            {
                                searchStock.totalNum = int.Parse(reader.Value);
                            }
                        }
                    }
                }
                reader.Close();
            }

            // The paging fields keep their default 0 or null when the reply has no pre or nxt
            // element.
            m_backFun(searchStock);

        }
    }
}
