/*
 * Fetches the detail-news categories for one id and hands them back through a callback. Run
 * appends the id to ConfigStr.DETAIL_NEWS_URL and passes the URL to the inherited Start. GetRes
 * then reads the XML in sendRequest.recXml forward only. Each item element becomes a DetailNewsObj
 * titled from its t attribute, and ReadCItem, sharing the same reader, adds one NewsColumn per
 * citem child until the item closes. Element and attribute names are compared in lower case, so
 * their case in the XML does not matter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;
using LORVILIA.Code.util;

namespace LORVILIA.Code.service.info
{
    public class DetailNewsServer : BaseServer
    {
        /// <summary>
        /// Called once per GetRes with the parsed list.
        /// </summary>
        public BackFun m_backfun;
        public DetailNewsServer(BackFun backFun)
        {
            m_backfun = backFun;
        }
        public void Run(String id)
        {
            String strUrl = ConfigStr.DETAIL_NEWS_URL + id;
            Start(strUrl);
        }
        protected override void GetRes()
        {
            XmlReader reader = sendRequest.recXml;
            List<DetailNewsObj> detailNewsList = new List<DetailNewsObj>();
            if (reader != null)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string nodeName = reader.Name;
                        // Because ReadCItem consumes each item's contents, this loop only meets
                        // elements outside items, and it skips any that are not item.
                        if ("item".Equals(nodeName.ToLower()))
                        {
                            DetailNewsObj detailNews = new DetailNewsObj();
                            // Only the t attribute is used. Any other attributes on item are
                            // ignored.
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("t".Equals(reader.Name.ToLower()))
                                {
                                    detailNews.title = reader.Value;
                                }
                            }
                            // ReadCItem must run right after the item's attributes are read,
                            // because it consumes the item's children from the same reader; an
                            // empty item has none.
                            reader.MoveToElement();
                            ReadCItem(reader, detailNews);
                            detailNewsList.Add(detailNews);
                        }
                    }
                }
                reader.Close();
            }
            // The callback runs even when no XML arrived, and then it gets an empty list.
            m_backfun(detailNewsList);
        }
        /// <summary>
        /// Returns at the item's end tag, so the outer loop goes on with the next item; an empty
        /// item is not scanned.
        /// </summary>
        private void ReadCItem(XmlReader reader, DetailNewsObj detailNews)
        {
            if (reader != null && !reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string nodeName = reader.Name;
                        if ("citem".Equals(nodeName.ToLower()))
                        {
                            NewsColumn newsColumn = new NewsColumn();
                            // The date attribute goes into type and ad goes into ad. Other
                            // attributes are ignored, and a citem missing one of these leaves that
                            // field unset.
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("t".Equals(reader.Name.ToLower()))
                                {
                                    newsColumn.name = reader.Value;
                                }
                                else if ("date".Equals(reader.Name.ToLower()))
                                {
                                    newsColumn.type = reader.Value;
                                }
                                else if ("ad".Equals(reader.Name.ToLower()))
                                {
                                    newsColumn.ad = reader.Value;
                                }
                            }
                            detailNews.newsColumn.Add(newsColumn);
                        }
                    }
                    else
                    {
                        if (reader.NodeType == XmlNodeType.EndElement && "item".Equals(reader.Name.ToLower()))
                        {
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Receives the items in document order, each with its columns in document order.
        /// </summary>
        public delegate void BackFun(List<DetailNewsObj> infoList);
    }
}
