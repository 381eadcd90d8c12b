/*
 * Carries one request's URL and page type, plus the reply slots (text, XML reader, raw bytes,
 * error code) that a GetRes callback reads afterwards. errorCode starts at 0, which CheckVersion
 * and MyStockListServer treat as success.
 */
using System.Xml;

namespace LORVILIA.Code.entity
{
    public class SendRequest
    {
        public string url
        {
            set;
            get;
        }

        public int pageType
        {
            set;
            get;
        }

        public string recData
        {
            set;
            get;
        }

        public XmlReader recXml
        {
            set;
            get;
        }

        public byte[] recByte
        {
            set;
            get;
        }

        public string[,] nameValue
        {
            set;
            get;
        }

        public int errorCode
        {
            set;
            get;
        }

        public SendRequest(string url, int pageType)
        {
            this.url = url;
            this.pageType = pageType;
            errorCode = 0;
        }
    }

}
