/*
 * Requests data for one id from ConfigStr.BS_PRICE_AMT_URL with the id appended and turns the
 * reply into a list of MinuteDataColor records passed to the callback. Unlike TextServer, nothing
 * is sent at construction; each Run call issues a new request, so one instance can be reused for
 * several ids. GetRes scans the XML: text inside every l element is split on ';' and each piece
 * becomes a record, while the text of sortstr is read and discarded.
 */
using System;
using System.Xml;
using System.Collections.Generic;


using LORVILIA.Code.util;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;

namespace LORVILIA.Code.service.stock
{
    public class BSPriceAmtServer : BaseServer
    {
        public delegate void BackFun(List<MinuteDataColor> bsList);
        public BackFun m_backfun = null;

        public BSPriceAmtServer(BackFun backFun)
        {
            m_backfun = backFun;
        }

        public void Run(String id)
        {
            // The id is concatenated directly onto the base URL, with no separator added.
            String url = ConfigStr.BS_PRICE_AMT_URL+id;
            this.Start(url);
        }

        protected override void GetRes()
        {
            XmlReader xmlReader = this.sendRequest.recXml;
            List<MinuteDataColor> bsList = new List<MinuteDataColor>();              
            if (xmlReader != null)
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        String elementName = xmlReader.Name;

                        // The sortstr text is consumed so the reader moves past it, but its value
                        // is not kept.
                        if ("sortstr".Equals(elementName.ToLower()))
                        {
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    break;
                                }
                            }
                        }
                        else if ("l".Equals(elementName.ToLower()))
                        {
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    // Every l element appends into the same list, so records from
                                    // several l elements end up in document order.
                                    this.ParseData(xmlReader.Value,bsList);
                                    break;
                                }
                            }
                        }
                    }//节点类型为Element
                }
                xmlReader.Close();
            }


            // The callback fires even when no XML arrived, then with an empty list.
            this.m_backfun(bsList);

        }

        private void ParseData(String str,List<MinuteDataColor> bsList)
        {
            if (str != null && str.Equals(""))
            {
                return;
            }
            String[] arrayList = Util.GetNode(str, ";");

            foreach (String item in arrayList)
            {

                MinuteDataColor bsObj = new MinuteDataColor(item);
                bsList.Add(bsObj);
            }
        }

    }
}
