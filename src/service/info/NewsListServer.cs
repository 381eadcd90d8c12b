/*
 * Fetches a page of news and turns the XML reply into an InfoListObj for the stored callback.
 * Run(url) uses a URL as given, and Run(type, pageNum) takes the ad URL of a column from
 * Config.INFO_COLUMN.newsColumn; both pass it to BaseServer's Start. GetRes walks the reply once.
 * Each "item" element becomes an Infomation with id, date, type and a title, "pre" and "nxt" fill
 * the previous-page and next-page flags, numbers and links, and "total" fills the count. The
 * callback runs whether or not the error code is 0; with no decoded XML, the list is empty.
 */
using System;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using System.Xml;

namespace LORVILIA.Code.service.info
{
    public class NewsListServer : BaseServer
    {
        public delegate void BackFun(InfoListObj infoList);
        public NewsListServer.BackFun m_backfun;

        public NewsListServer(BackFun backFun)
        {
            m_backfun = backFun;
        }
        public void Run(String url)
        {
            Start(url);
        }

        public void Run(int type, int pageNum)
        {
            // type is used as an index into newsColumn. The ad field of the selected column
            // becomes the request URL.
            string url = Config.INFO_COLUMN.newsColumn[type].ad;
            Start(url);
        }

        protected override void GetRes()
        {
            // Unlike F10ListServer, no error-code check comes before this, so a failed request
            // still reaches the callback.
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
                        // Names are compared after ToLower, so element and attribute names match
                        // in any letter case.
                        if ("item".Equals(niname.ToLower()))
                        {
                            Infomation tmpinfo = new Infomation();
                            for (int i = 0; i < recXml.AttributeCount; i++)
                            {
                                recXml.MoveToAttribute(i);
                                if ("id".Equals(recXml.Name.ToLower()))
                                {
                                    tmpinfo.id = recXml.Value;
                                }
                                else if ("date".Equals(recXml.Name.ToLower()))
                                {
                                    tmpinfo.datetime = recXml.Value;
                                }
                                else if ("type".Equals(recXml.Name.ToLower()))
                                {
                                    tmpinfo.type = recXml.Value;
                                }
                            }
                            // The first text node inside the item is taken as the title; this read
                            // also consumes nodes, so the outer loop resumes after it. An empty item
                            // has no title.
                            recXml.MoveToElement();
                            // The scan stops at the first text node or the first end tag,
                            // whichever comes first. For <item><b>x</b></item> the title is "x".
                            while (!recXml.IsEmptyElement && recXml.Read() && recXml.NodeType != XmlNodeType.EndElement)
                            {
                                if (recXml.NodeType == XmlNodeType.Text)
                                {
                                    tmpinfo.title = recXml.Value;
                                    break;
                                }
                            }
                            infoList.infoList.Add(tmpinfo);
                        }
                        else if ("pre".Equals(niname.ToLower()))
                        {
                            for (int i = 0; i < recXml.AttributeCount; i++)
                            {
                                recXml.MoveToAttribute(i);
                                if ("flag".Equals(recXml.Name.ToLower()))
                                {
                                    // int.Parse throws a FormatException when a flag or number
                                    // attribute is not an integer, which ends the parse before the
                                    // callback.
                                    infoList.preFlag = int.Parse(recXml.Value);
                                }
                                else if ("pfn".Equals(recXml.Name.ToLower()))
                                {
                                    infoList.preFirstNum = int.Parse(recXml.Value);
                                }
                                else if ("pln".Equals(recXml.Name.ToLower()))
                                {
                                    infoList.preLastNum = int.Parse(recXml.Value);
                                }
                                else if ("pread".Equals(recXml.Name.ToLower()))
                                {
                                    infoList.preAd = recXml.Value;
                                }
                            }
                        }
                        else if ("nxt".Equals(niname.ToLower()))
                        {
                            for (int i = 0; i < recXml.AttributeCount; i++)
                            {
                                recXml.MoveToAttribute(i);
                                if ("flag".Equals(recXml.Name.ToLower()))
                                {
                                    infoList.nxtFlag = int.Parse(recXml.Value);
                                }
                                else if ("nfn".Equals(recXml.Name.ToLower()))
                                {
                                    infoList.nxtFirstNum = int.Parse(recXml.Value);
                                }
                                else if ("nln".Equals(recXml.Name.ToLower()))
                                {
                                    infoList.nxtLastNum = int.Parse(recXml.Value);
                                }
                                else if ("nxtad".Equals(recXml.Name.ToLower()))
                                {
                                    infoList.nxtAd = recXml.Value;
                                }
                            }
                        }
                        else if ("total".Equals(niname.ToLower()))
                        {
                            // Only the first attribute of "total" is examined. If it is not "num",
                            // totalNum keeps its default. An element with no attributes makes
                            // MoveToAttribute(0) throw ArgumentOutOfRangeException.
                            recXml.MoveToAttribute(0);
                            if ("num".Equals(recXml.Name.ToLower()))
                            {
                                infoList.totalNum = int.Parse(recXml.Value);
                            }
                        }

                    }
                }
                // The reader is closed once the whole document has been walked.
                recXml.Close();
            }
            m_backfun(infoList);
        }
    }
}
