/*
 * Fetches minute-line data for one security and parses the XML reply into an MlineData passed to
 * the callback. The constructor only stores the callback; Run builds the URL and calls
 * BaseServer.Start, and the GetRes override reads sendRequest.recXml.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.service.stock
{
    /// <summary>
    /// 描述说明:股票分笔列表
    /// </summary>
    public class MlineServer : BaseServer
    {
        public delegate void BackFun(MlineData mlineData);
        public BackFun m_backfun;

        public MlineServer(BackFun backFun)
        {
            m_backfun = backFun;
        }

        public void Run(string id)
        {
            // For id 600000 the URL is F_WP_MlineDataPage?SecuCode=600000.
            string url = ConfigStr.MLINE_URL + id;
            Start(url);
        }

        /// <summary>
        /// 处理响应数据
        /// </summary>
        protected override void GetRes()
        {
            XmlReader reader = sendRequest.recXml;

            MlineData mlineData = new MlineData();

            if (reader != null)
            {
                while (reader.Read())
                {
                    //开始元素
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string elementName = reader.Name;

                        // The first text inside sortstr goes to SetStockData, and the first text
                        // of each l element goes to SetMinuteData, so several l elements mean
                        // several calls.
                        if ("sortstr".Equals(elementName.ToLower()))
                        {//行情五档
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    mlineData.SetStockData(reader.Value);
                                    break;
                                }

                            }

                        }
                        else if ("l".Equals(elementName.ToLower()))
                        {//分部行情
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Text)
                                {
                                    mlineData.SetMinuteData(reader.Value);
                                    break;
                                }
                            }
                        }
                    }
                }
                reader.Close();
            }
            // Runs even when there is no reader, passing a freshly created MlineData.
            m_backfun(mlineData);
        }


    }
}
