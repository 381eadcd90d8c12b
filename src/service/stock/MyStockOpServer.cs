/*
 * Sends one operation on a self-selected stock and reports the result through a callback. Run
 * keeps the stock code and passes the request URL to the base class's Start. GetRes then reads the
 * reply XML, puts the status text in msg.code and the stock code in msg.msg, and invokes the
 * callback.
 */
using System.Xml;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using System;

namespace LORVILIA.Code.service.stock
{
    /// <summary>
    /// 自选股操作请求类
    /// </summary>
    public class MyStockOpServer : BaseServer
    {
        public delegate void BackFun(Message msg);

        public BackFun m_backFun;
        private string code = "";
        public MyStockOpServer(BackFun backFun)
        {
            m_backFun = backFun;
        }
        #region 操作我的自选股
        public void Run(int type, string code)
        {
            // Kept so GetRes can echo the code back in msg.msg and the caller can tell which stock
            // the reply is for.
            this.code = code;
            // For example, type 1 and code 600000 append "optType=1&SecuCode=600000" to the
            // configured prefix.
            string url = ConfigStr.MY_STOCK_OP_URL + "optType=" + type + "&SecuCode=" + code;
            this.Start(url);
        }

        override protected void GetRes()
        {
            XmlReader xmlReader = sendRequest.recXml;
            Message msg = new Message();
            msg.msg = code;
            if (xmlReader != null)
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        String name = xmlReader.Name;
                        // The element name is matched case-insensitively. The inner loop takes the
                        // first text node after it as the status. If the reply has more than one
                        // status element, the last one wins.
                        if ("status".Equals(name.ToLower()))
                        {
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    msg.code = xmlReader.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
                xmlReader.Close();
            }
            // Runs even when no XML came back, in which case only msg.msg is set.
            m_backFun.Invoke(msg);

        }
        #endregion
    }
}
