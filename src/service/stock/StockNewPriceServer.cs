/*
 * Requests a stock price feed for one id, parses the XML reply into a StockNewPrice and hands it
 * to the caller's callback. Run appends the id to the configured feed URL and passes it to Start
 * from BaseServer. GetRes then reads sendRequest.recXml, copies the text after a "sortstr" element
 * into the title and the text after each "l" element into the data, and finally invokes the
 * BackFun given to the constructor.
 */
using System;

using LORVILIA.Code.config;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.service.stock
{
    public class StockNewPriceServer : BaseServer
    {
        /// <summary>
        /// Callback supplied at construction; each GetRes call invokes it once with the parsed
        /// result.
        /// </summary>
        public StockNewPriceServer.BackFun m_backfun;
        public StockNewPriceServer(StockNewPriceServer.BackFun backFun)
        {
            m_backfun = backFun;
        }

        public void Run(string id)
        {
            string strurl = ConfigStr.STOCK_NEWS_PRICE_URL + id;
            Start(strurl);

        }

        //处理
        protected override void GetRes()
        {
            System.Xml.XmlReader reader = sendRequest.recXml;
            StockNewPrice vInfos = new StockNewPrice();
            if (reader != null)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        string nodeName = reader.Name;
                        // Element names are compared lower-cased, so "SortStr" or "L" also match;
                        // the inner loop takes the first text node that follows the element start.
                        if ("sortstr".Equals(nodeName.ToLower()))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == System.Xml.XmlNodeType.Text)
                                {
                                    vInfos.SetTitle(reader.Value);
                                    break;
                                }
                            }
                        }
                        else if ("l".Equals(nodeName.ToLower()))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == System.Xml.XmlNodeType.Text)
                                {
                                    // SetData runs once for every "l" element in the reply, in
                                    // document order.
                                    vInfos.SetData(reader.Value);
                                    break;
                                }
                            }
                        }
                    }
                }
                reader.Close();
            }
            // Called even when recXml is null, with an empty StockNewPrice, so the callback runs
            // on every GetRes call.
            m_backfun(vInfos);

        }



     
        /// <summary>
        /// 返回方法.
        /// </summary>
        public delegate void BackFun(StockNewPrice infoList);
    }
}
