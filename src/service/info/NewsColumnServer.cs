/*
 * Requests the news column list from ConfigStr.NEWS_COLUMN_URL through BaseServer.Start and turns
 * the XML reply into Config.INFO_COLUMN. Run only starts the request. GetRes, the base class hook,
 * reads the shared sendRequest state: its error code and its XML reader. The outcome is published
 * through Config.CHECK_NEWS_COLUMN_OK. A failed request sets MobileConfig.NET_ERROR_CODE to "041",
 * and a missing reader sets it to "042".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.service.info
{
    public class NewsColumnServer : BaseServer
    {
        
        public NewsColumnServer()
        {

        }

        /// <summary>
        /// 运行服务
        /// </summary>
        public void Run()
        {
            Start(ConfigStr.NEWS_COLUMN_URL);
        }

        protected override void GetRes()
        {
            if (sendRequest.errorCode == 0)
            {
                XmlReader reader = sendRequest.recXml;
                // Replaced as soon as the request has succeeded, so when the reader is null the
                // old columns are dropped and an empty set remains; on a request error the old set
                // is kept.
                Config.INFO_COLUMN = new InfoColumn();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            String name = reader.Name;
                            // Names are compared case-insensitively, and every element named item
                            // at any depth becomes one NewsColumn.
                            if ("item".Equals(name.ToLower()))
                            {
                                NewsColumn i = new NewsColumn();
                                // Attributes t, type and ad fill name, type and ad; other
                                // attributes are skipped, and a missing one leaves its field
                                // unset. The reader is left on the last attribute, and the next
                                // Read continues from there.
                                for (int index = 0; index < reader.AttributeCount; index++)
                                {

                                    reader.MoveToAttribute(index);
                                    if ("t".Equals(reader.Name.ToLower()))
                                    {
                                        i.name = reader.Value;
                                        
                                    }
                                    else if ("type".Equals(reader.Name.ToLower()))
                                    {
                                        i.type = reader.Value;
                                    }
                                    else if ("ad".Equals(reader.Name.ToLower()))
                                    {
                                        i.ad = reader.Value;
                                    }
                                }
                                Config.INFO_COLUMN.newsColumn.Add(i);
                            }
                        }
                    }
                    reader.Close();
                    // Set only after the whole document has been read; an exception while reading
                    // leaves the flag as it was.
                    Config.CHECK_NEWS_COLUMN_OK = true;
                }
                else
                {
                    Config.CHECK_NEWS_COLUMN_OK = false;
                    MobileConfig.NET_ERROR_CODE = "042";
                }
            }
            else
            {
                Config.CHECK_NEWS_COLUMN_OK = false;
                MobileConfig.NET_ERROR_CODE = "041";
            }

        }

    }
}
