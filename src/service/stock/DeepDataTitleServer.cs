/*
 * Requests a column tree as XML through BaseServer.Start and flattens it into
 * SearchStock.stockList in document order. Each item element becomes a group entry whose msg is
 * "#", and each following citem becomes a child whose parent is the current group number and whose
 * msg is its ad attribute. DepthDataDetailPage tells group entries from child entries by that "#"
 * marker. The callback always runs, and it gets an empty list when there was no XML.
 */
using System;
using System.Xml;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.service.stock
{
    /// <summary>
    /// 栏目，板块请求的通讯类
    /// </summary>
    public class DeepDataTitleServer:BaseServer
    {
        public delegate void BackFun(SearchStock stockArray);

        public BackFun m_backFun;

        public DeepDataTitleServer(BackFun backFun)
        {
            m_backFun = backFun;
        }

        public void Run(string url)
        {
            Start(url);
        }

        protected override void GetRes()
        {
            XmlReader reader = sendRequest.recXml;
            SearchStock depthStock = new SearchStock();
            // Starts at -1 so the first item with a t attribute becomes group 0; a citem that
            // comes before any item gets parent -1.
            int parentNum = -1;
            if (reader != null)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string strName = reader.Name;

                        Message mess = new Message();
                        if ("item".Equals(strName.ToLower()))
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("t".Equals(reader.Name.ToLower()))
                                {
                                    mess.code = reader.Value;
                                    // The counter moves only for an item that has a t attribute,
                                    // so item t=A, citem, citem, item t=B, citem gives parents 0,
                                    // 0, 0, 1, 1.
                                    parentNum++;
                                }
                            }
                            mess.msg = "#";
                            mess.parent = parentNum;
                            depthStock.stockList.Add(mess);
                            
                        }
                        else if ("citem".Equals(strName.ToLower()))
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("t".Equals(reader.Name.ToLower()))
                                {
                                    mess.code = reader.Value;
                                    // parent is set only when the citem has a t attribute; without
                                    // one it keeps the default 0.
                                    mess.parent = parentNum;
                                }
                                else if ("ad".Equals(reader.Name.ToLower()))
                                {
                                    mess.msg = reader.Value;
                                }
                            }

                            depthStock.stockList.Add(mess);
                        }
                    }
                }
                reader.Close();
            }

            // Reached also when recXml is null, with an empty stockList.
            m_backFun(depthStock);
        }
    }
}
