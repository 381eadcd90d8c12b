/*
 * Requests a detail list for an id from a configured URL through BaseServer.Start. The GetRes
 * override then walks the XML in sendRequest.recXml and turns the text of each "l" element into a
 * BargainDetailObj. It passes the finished list to the callback given to the constructor; if no
 * XML arrived, the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;

namespace LORVILIA.Code.service.stock
{
    public class BargainDetailServer:BaseServer
    {
        public BackFun m_backfun;

        public BargainDetailServer(BackFun backFun)
        {
            m_backfun = backFun;
        }

        public void Run(string id)
        {
            // The id is appended to the configured base URL as it is.
            string url = ConfigStr.BARGIN_DETAIL_URL + id;
            Start(url);
        }
  
        public delegate void BackFun(List<BargainDetailObj> bsList);

        protected override void GetRes()
        {
            XmlReader reader = sendRequest.recXml;
            List<BargainDetailObj> stocks = new List<BargainDetailObj>();
            if (reader != null)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string t_name = reader.Name;
                        // Element names are compared in lower case, so "SortStr" matches too. The
                        // reader skips forward to this element's text, which is then discarded.
                        if ("sortstr".Equals(t_name.ToLower()))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    break;
                                }
                            }
                        }
                        else if ("l".Equals(t_name.ToLower()))
                        {
                            // The reader moves forward to the next text node, so <l>abc</l> gives
                            // one object set from "abc". An "l" element with no text takes the
                            // next text node found later in the document.
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    BargainDetailObj bs = new BargainDetailObj();
                                    bs.SetData(reader.Value);
                                    stocks.Add(bs);
                                    break;
                                }
                            }
                        }
                    }
                }
                reader.Close();
            }
            // The callback runs in every case, including when no reader was available, and then it
            // receives an empty list.
            m_backfun(stocks);
        }
    }
}
