/*
 * Prepares what every HTTP call shares: the full url from the server host and the service path,
 * the service code cut from that path, and the XML-like post body. The constructor runs
 * GetServerHost, so a missing host has already set the error flag that the sender checks before
 * posting.
 */
using System;
using System.Linq;
using System.Text;
using LORVILIA.Code.util;
using LORVILIA.Code.config;


namespace LORVILIA.Code.service
{
    public class NetHttpBase
    {
        public string GetServerHost()
        {
            string server = Config.SERVER1;
            // Debug builds ignore the configured server. With no server set, the null or empty
            // value is returned and error code 1 marks the request as failed.
            if (Util.isDebug)
            {
                server = "http://203.0.113.39:10127";
            }
            else if (server == null || "".Equals(server))
            {
                m_reError = true;
                m_errorCode = 1;
            }
            else if (server.IndexOf("://") < 0)
            {
                // A server set by hand is stored as ip:port, without the scheme.
                server = "http://" + server;
            }
            return server;

        }

        public string GetServerCode(string serverName)
        {
            if (serverName == null)
            {
                return "";
            }
            // Only a '?' after the first character splits: "quote.go?id=5" gives "quote.go", while
            // "?id=5" comes back whole.
            if (serverName.IndexOf("?") > 0)
            {
                return serverName.Substring(0, serverName.IndexOf("?"));
            }
            else
            {
                return serverName;
            }
        }

        public string GetPostData(string[,] nameValue)
        {
            StringBuilder postData = new StringBuilder();
            postData.Append("<page act=" + m_serverCode + " id=" + 0 + ">");
            StringBuilder subData = new StringBuilder();
            // The CVER entry is added only when a list is given. With null, the body is just the
            // empty page element with act and id.
            if (nameValue != null)
            {
                for (int i = 0, j = nameValue.GetLength(0); i < j; i++)
                {
                    subData.Append("<vo name=" + nameValue[i, 0] + ">" + nameValue[i, 1] + "</vo>");
                }
                subData.Append("<vo name=CVER>" + Config.CVER + "</vo>");
            }

            postData.Append(subData.ToString());
            postData.Append("</page>");
            return postData.ToString();
        }

        protected bool m_reError = false;
        public int m_errorCode = 0;
        protected string m_url;
        protected string m_serverName;         //示例   httpservice.go?reqid=Android&Token=loign_xxx&phone=loign_xxx
        private string m_serverCode;         //示例    httpservice.go
        public bool m_live { get; set; }
        protected Encoding encode = Encoding.UTF8;

        public NetHttpBase(string url)
        {
            m_live = true;
            m_serverName = url;
            m_serverCode = GetServerCode(url);
            /*将地址合并建立url*/
            this.m_url = GetServerHost() + "/" + url;
        }
    }
}
