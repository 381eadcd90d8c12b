/*
 * Fetches K-line data. Run appends id, type and num to the K-line url and starts the request
 * through BaseServer. GetRes then walks the reply XML, passing the sortstr text to SetStockData
 * and each l element's text to SetDayData, and hands the filled KlineData to the callback given to
 * the constructor.
 */
using System;
using LORVILIA.Code.config;
using System.Xml;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.service.stock
{
    public class KlineServer:BaseServer
    {
        public BackFun m_backfun;
        public KlineServer(BackFun backFun)
        {
            this.m_backfun = backFun;
        }

        public void Run(string id,string type,string num)
        {
            // For example, id "600000", type "1" and num "100" append "600000&Ktype=1&KMN=100" to
            // KLINE_URL.
            string url = ConfigStr.KLINE_URL + id + "&Ktype=" + type + "&KMN=" + num;
            this.Start(url);
        }

        protected override void GetRes()
        {
            XmlReader xmlReader = sendRequest.recXml;
            KlineData temp = new KlineData();
            if (xmlReader != null)
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        string name = xmlReader.Name;
                        if ("sortstr".Equals(name.ToLower()))
                        {
                            // The inner loop reads up to the first text node after the element and
                            // stops there, and the outer loop resumes after it. Element names
                            // match in any letter case.
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    temp.SetStockData(xmlReader.Value);
                                    break;
                                }
                            }
                        }
                        else if ("l".Equals(name.ToLower()))
                        {
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    temp.SetDayData(xmlReader.Value);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Called even when the reply has no XML, in which case the KlineData is empty.
            m_backfun(temp);
        }

        public delegate void BackFun(KlineData klineData);
    }
}
