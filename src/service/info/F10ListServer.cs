/*
 * Requests a list of items and turns the XML reply into an InfoListObj passed to the stored
 * callback. RunF10 builds the URL from ConfigStr.F10_LIST_URL plus a stock ID, while RunNotic
 * takes a URL as given; both hand it to BaseServer's Start. The GetRes override reads sendRequest
 * from the base class. It collects every "item" element's ad, date and t attributes into
 * Infomation entries.
 */
using System;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using System.Xml;

namespace LORVILIA.Code.service.info
{
    public class F10ListServer : BaseServer
    {
       public delegate void BackFun(InfoListObj infoList);
        public F10ListServer.BackFun m_backfun;

        public F10ListServer(BackFun backFun)
        {
            m_backfun = backFun;
        }
        public void RunF10(String stockID)
        {
            // The ID is appended as is: an ID of "123" gives F10_LIST_URL followed by "123".
            string url = ConfigStr.F10_LIST_URL + stockID;
            Start(url);
        }
        //新闻公告
        public void RunNotic(string url)
        {
            Start(url);
        }

        protected override void GetRes()
        {
            // When the error code is not 0, GetRes never calls the callback, so the caller
            // receives nothing at all.
            if (sendRequest.errorCode == 0)
            {
                XmlReader recXml = sendRequest.recXml;
                InfoListObj infoList = new InfoListObj();
                if (recXml != null)
                {
                    // 读取xml文件
                    while (recXml.Read())
                    {
                        if (recXml.NodeType == XmlNodeType.Element)
                        {
                            string niname = recXml.Name;
                            // Element and attribute names are lowered before comparison, so "Item"
                            // or "AD" match as well.
                            if ("item".Equals(niname.ToLower()))
                            {
                                Infomation tmpinfo = new Infomation();
                                for (int i = 0; i < recXml.AttributeCount; i++)
                                {
                                    recXml.MoveToAttribute(i);
                                    if ("ad".Equals(recXml.Name.ToLower()))
                                    {
                                        tmpinfo.url = recXml.Value;
                                    }
                                    else if ("date".Equals(recXml.Name.ToLower()))
                                    {
                                        tmpinfo.datetime = recXml.Value;
                                    }
                                    else if ("t".Equals(recXml.Name.ToLower()))
                                    {
                                        tmpinfo.title = recXml.Value;
                                    }
                                }
                                // An item is added even when none of the three attributes is
                                // present; its fields are then left at their defaults.
                                infoList.infoList.Add(tmpinfo);
                            }
                        }
                    }
                    recXml.Close();
                }
                // When no XmlReader was decoded, the callback still runs, with an empty list.
                m_backfun(infoList);
            }
        }
    }
}
