/*
 * Downloads the help-guide list from ConfigStr.HELPCAOZUO_URL through BaseServer and turns the XML
 * reply into Operate entries for the callback given at construction. GetRes walks the reader from
 * sendRequest.recXml. Each "item" element becomes an Operate whose t and ad attributes fill title
 * and url. ReadCItem then reads on from the same reader to collect that item's "citem" children.
 * Because both methods advance one shared reader, an item's children are consumed before the outer
 * loop looks for the next item.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;
using LORVILIA.Code.util;

namespace LORVILIA.Code.service.info
{
    public class OperateServer:BaseServer
    {

        /// <summary>
        /// Receives the parsed list; set once in the constructor and called once per GetRes.
        /// </summary>
        public OperateServer.BackFun m_backfun;

        public OperateServer(OperateServer.BackFun backFun)
        {
            m_backfun = backFun;
		}
        public delegate void BackFun(List<Operate> opList);
        public void Run()
        {
            string url = ConfigStr.HELPCAOZUO_URL;
            base.Start(url);	
		}

        protected override void GetRes()
        {
            XmlReader xmlReader = sendRequest.recXml;
            List<Operate> opList = new List<Operate>();
            
            // With no XML the loop is skipped and the callback still gets an empty list.
            if (xmlReader != null)
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {

                        String nodeName = xmlReader.Name;
                        if ("item".Equals(nodeName.ToLower()))
                        {
                            Operate operate = new Operate();
                            // Only the t and ad attributes are read, in any letter case; other
                            // attributes are ignored, and a missing one leaves its field unset.
                            for (int i = 0; i < xmlReader.AttributeCount; i++)
                            {
                                xmlReader.MoveToAttribute(i);
                                if ("t".Equals(xmlReader.Name.ToLower()))
                                {
                                    operate.title = xmlReader.Value;
                                }
                                else if ("ad".Equals(xmlReader.Name.ToLower()))
                                {
                                    operate.url = xmlReader.Value;
                                }
                            }
                            operate.isChild = false;
                            // Reads any child entries right after the item's attributes; this
                            // consumes the reader up to the item's end tag. An empty item has none.
                            xmlReader.MoveToElement();
                            // The reader is back on the item element here, so ReadCItem can test
                            // IsEmptyElement for that item.
                            ReadCItem(xmlReader,operate);
                            opList.Add(operate);
                           
                        }
                    }
                }
                xmlReader.Close();
            }
            m_backfun(opList);
        }

        /// <summary>
        /// Gathers "citem" elements until the item's end tag; isChild becomes true only if at least
        /// one is found.
        /// </summary>
        private void ReadCItem(XmlReader reader, Operate operate) 
        {
            // opChild is always replaced with a fresh list, so an item without children gets an
            // empty list, never null.
            operate.opChild = new List<OperateChild>();
            if (reader != null && !reader.IsEmptyElement)
            {
                // If the item's end tag never comes, this reads to the end of the document,
                // leaving nothing for GetRes's loop.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        String nodeName = reader.Name;
                        if ("citem".Equals(nodeName.ToLower()))
                        {
                            operate.isChild = true;
                            OperateChild operateChild = new OperateChild() ;

                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if ("t".Equals(reader.Name.ToLower()))
                                {
                                    operateChild.title = reader.Value;
                                }
                                else if ("ad".Equals(reader.Name.ToLower()))
                                {
                                    operateChild.url = reader.Value;
                                }
                            }
                            
                            // Children keep their document order.
                            operate.opChild.Add(operateChild);
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement && "item".Equals(reader.Name.ToLower()))
                    {
                        // The item's end tag ends it; an empty item is not scanned.
                        return;
                    }
                }
            }
        }
    }
}
