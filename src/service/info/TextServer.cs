/*
 * Fetches an XML reply for a URL and reduces it to one Infomation object holding a title, content
 * and url, which is then handed to the callback given at construction. The request starts inside
 * the constructor, so the callback has to be supplied there and results arrive only through
 * m_backfun. GetRes, overriding BaseServer, reads the reply from sendRequest.recXml, walks it
 * element by element and copies the first text found after each item, cont and ad element.
 */
using System;
using System.Xml;

using LORVILIA.Code.controls;

using LORVILIA.Code.entity;
using LORVILIA.Code.util;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace LORVILIA.Code.service.info
{
    public class TextServer : BaseServer
    {
        public delegate void BackFun(Infomation info);

        public BackFun m_backfun = null;

        public TextServer(String url, BackFun backFun)
        {
            m_backfun = backFun;
            // The request begins during construction; the caller gets its result only when
            // m_backfun is invoked from GetRes.
            this.Start(url);      
        }

        protected override void GetRes()
        {
            XmlReader xmlReader = this.sendRequest.recXml;
            Infomation dataList = new Infomation();
            // When no XML is available the callback still fires, with an Infomation whose fields
            // were never set.
            if (xmlReader != null)
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        String elementName = xmlReader.Name;

                        // Element names match case-insensitively; the inner loop takes the first
                        // text node read after the start tag, which belongs to a later element if
                        // this one is empty, and a repeated element overwrites the earlier value.
                        if ("item".Equals(elementName.ToLower()))
                        {
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    dataList.title = xmlReader.Value;
                                    break;
                                }
                            }
                        }
                        else if ("cont".Equals(elementName.ToLower()))
                        {
                            
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    dataList.content = xmlReader.Value;
                                    break;
                                }
                            }
                        }
                        else if ("ad".Equals(elementName.ToLower()))
                        {

                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    dataList.url = xmlReader.Value;
                                    break;
                                }
                            }
                        }

                    }//节点类型为Element
                }
                xmlReader.Close();
            }

            this.m_backfun(dataList);

        }
       
       
    }
}
