/*
 * Requests a stock list and parses its XML reply into a StockArray for the callback given to the
 * constructor. The Run overloads only choose the URL: with no argument it asks for mystocks, a
 * string is passed to Start as the full URL, and an int selects a suffix for
 * ConfigStr.MY_STOCK_INFO_URL. GetRes walks the elements and sends the first text after each
 * sortstr start tag to SetTitle, each flag to moreFlag and each l to SetData. It then calls the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;

namespace LORVILIA.Code.service.stock
{
    /// <summary>
    /// 获取股票详情的通讯类
    /// </summary>
    public class MyStockInfoServer:BaseServer
    {
        public delegate void BackFun(StockArray stockArray);

        public BackFun m_backFun;

        public MyStockInfoServer(BackFun backFun)
        {
            m_backFun = backFun;
        }

        public void Run()
        {
            String url = ConfigStr.MY_STOCK_INFO_URL + "mystocks";
            Start(url);
        }

        /// <summary>
        /// The string goes to Start unchanged, so it must be a complete URL; DepthDataDetailPage
        /// passes the msg of a column entry here.
        /// </summary>
        public void Run(String type)
        {
            Start(type);
        }

        public void Run(int type)
        {
            String url = ConfigStr.MY_STOCK_INFO_URL;

            // A number other than 0 to 4 adds no suffix, and a request is still made to the bare
            // base URL.
            switch(type)
            {
                case 0:
                    url += "mystocks";
                    break;
                case 1:
                    url += "dapan";
                    break;
                case 2:
                    url += "global";
                    break;
                case 3:
                    url += "hk";
                    break;
                case 4:
                    url += "auto&secuCode=";
                    // With no top-browse codes no request is sent, so the callback never fires for
                    // this call.
                    if(Config.TOP_BROWSE_STOCK_LIST.Count==0)
                    {
                        return;
                    }else
                    {
                        // For example, codes ["600000","000001"] build
                        // "auto&secuCode=600000,000001,", and the trailing comma is then removed.
                        foreach(string code in Config.TOP_BROWSE_STOCK_LIST)
                        {
                            url = url + code + ",";
                        }

                        if(url.Substring(url.Length-1,1).Equals(","))
                        {
                            url = url.Remove(url.Length - 1);
                        }
                    }
                    break;
            }
            Start(url);
        }

        protected override void GetRes()
        {
            XmlReader reader = sendRequest.recXml ;
            StockArray stockArray = new StockArray();

            if(reader!=null)
            {
                while (reader.Read())
                {

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string strName = reader.Name;
                        if ("sortstr".Equals(strName.ToLower()))
                        {
                            // Reads forward to the first text node after the start tag and stops
                            // there; the outer loop carries on from that point.
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    stockArray.SetTitle(reader.Value);
                                    break;
                                }
                            }
                        }
                        else if ("flag".Equals(strName.ToLower()))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    // Non-numeric flag text makes int.Parse throw out of GetRes,
                                    // so the callback is not reached and the reader stays open.
                                    stockArray.moreFlag = int.Parse(reader.Value);
                                    break;
                                }
                            }
                        }
                        else if ("l".Equals(strName.ToLower()))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    // Each l element's text goes to SetData in document order.
                                    stockArray.SetData(reader.Value);
                                    break;
                                }
                            }
                        }
                    }
                }
                reader.Close();
            }

            // Called also when recXml is null, with a fresh StockArray; DepthDataDetailPage drops
            // one whose titleList is null.
            m_backFun(stockArray);

            
        }
    }
}
