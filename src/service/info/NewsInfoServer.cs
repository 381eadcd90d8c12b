/*
 * Requests one news article from the server and turns the XML reply into an Infomation object,
 * which it passes to the caller's callback. Either constructor stores the callback and calls
 * BaseServer.Start with a URL. The GetRes override then reads sendRequest.recXml forward-only and
 * fills fields from the item, cont and split elements. The callback runs even when there is no
 * reader, and then receives a default Infomation.
 */
using System.Xml;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.service.info
{
    /// <summary>
    /// 描述说明:资讯内容接口服务
    /// </summary>
    public class NewsInfoServer : BaseServer
    {
        /// <summary>
        ///资讯内容详细
        /// </summary>
        public delegate void BackFun(Infomation info);
        public BackFun m_backfun;

        /// <summary>
        /// Takes a complete request URL, unlike the id/type overload below, which builds the URL
        /// itself.
        /// </summary>
        public NewsInfoServer(string url, BackFun backFun)
        {
            m_backfun = backFun;
            Start(url);
        }

        /// <summary>
        /// 资讯内容接口
        /// </summary>
        /// <param name="id">资讯ID,由接口TOP_NEWS_LIST_URL(顶部新闻列表)获取,每条新闻有唯一的ID号</param>
        /// <param name="type">读取资讯的栏目类型</param>
        /// <param name="backFun"></param>
        public NewsInfoServer(string id, string type, BackFun backFun)
        {
            m_backfun = backFun;
            // For id 123 and type A this gives F_InfoDataPage?InfoID=123&InfoType=A.
            string url = ConfigStr.NEWS_INFO_URL + "?InfoID=" + id + "&InfoType=" + type;
            Start(url);
        }

        /// <summary>
        /// 处理响应数据
        /// </summary>
        protected override void GetRes()
        {
            // Element and attribute names are lowercased before comparison, so matching ignores
            // case.
            XmlReader reader = sendRequest.recXml;

            Infomation info = new Infomation();

            if (reader != null)
            {
                while (reader.Read())
                {
                    //开始元素
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string elementName = reader.Name;

                        // The id, date and type attributes are copied, and the title is the first
                        // text node read after the start tag.
                        if ("item".Equals(elementName.ToLower()))
                        {
                            //读取属性
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("id".Equals(reader.Name.ToLower()))
                                {
                                    info.id = reader.Value;
                                }
                                else if ("date".Equals(reader.Name.ToLower()))
                                {
                                    info.datetime = reader.Value;
                                }
                                else if ("type".Equals(reader.Name.ToLower()))
                                {
                                    info.type = reader.Value;
                                }
                            }

                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    info.title = reader.Value;
                                    break;
                                }
                            }
                        }
                        else if ("img".Equals(elementName.ToLower()))
                        {
                        }
                        else if ("cont".Equals(elementName.ToLower()))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    info.content = reader.Value;
                                    break;
                                }
                            }
                        }
                        else if ("split".Equals(elementName.ToLower()))
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);

                                //是否有分页读取情况
                                if ("flag".Equals(reader.Name.ToLower()))
                                {
                                    // int.Parse throws FormatException if flag is not an integer,
                                    // in which case the callback below is not reached.
                                    info.isMultiPageFlag = int.Parse(reader.Value);
                                }
                            }

                            // Only a flag of 1 turns on paging. This inner loop then reads to the
                            // end of the document, so no later element reaches the outer loop.
                            if (info.isMultiPageFlag == 1)
                            {
                                while (reader.Read())
                                {
                                    //开始元素
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        elementName = reader.Name;

                                        if ("pre".Equals(elementName.ToLower()))
                                        {

                                        }
                                        else if ("nxt".Equals(elementName.ToLower()))
                                        {
                                            // Uses the first attribute of nxt, whatever its name;
                                            // a value of 1 means the following text node holds
                                            // nextAd.
                                            reader.MoveToAttribute(0);
                                            info.nextFlag = int.Parse(reader.Value);
                                            if (info.nextFlag == 1)
                                            {
                                                while (reader.Read())
                                                {
                                                    if (reader.NodeType == XmlNodeType.Text)
                                                    {
                                                        info.nextAd = reader.Value;
                                                        break;
                                                    }
                                                }

                                            }
                                        }
                                    }


                                }
                            }
                        }
                    }
                }
                // The reader is closed once parsing ends and before the callback runs.
                reader.Close();
            }

            // Always invoked with whatever fields were found; any element that is absent leaves
            // that Infomation field at its default.
            m_backfun(info);

        }


    }
}
