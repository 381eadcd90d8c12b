/*
 * Sends one HTTP request described by a SendRequest, decodes the reply and then calls the caller
 * back. The constructor builds a NetHttpRequest with GetUrlThread as its completion callback and
 * queues the page's network indicator on the UI dispatcher, then posts. GetUrlThread copies the
 * error code and decodes on success: pageType 1 yields a string, 2 yields bytes and any other
 * value an XmlReader. It then queues removal of the indicator, calls the caller's callback, and
 * closes any XmlReader afterwards, so the callback must finish reading the XML before it returns.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.IO;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using LORVILIA.Code.view;

namespace LORVILIA.Code.service
{
    public class NetThreadSend
    {
        /// <summary>
        /// Results are written into the same SendRequest object the caller passed in. The callback
        /// reads errorCode, recData, recByte or recXml from it.
        /// </summary>
        private SendRequest m_sendRequest;
        private NetHttpRequest m_netHttpRequest;
        private BackFun m_backFun;

        /// <summary>
        /// Read once when this object is created; a page set later is not seen. A current page
        /// that shows no network link gives null.
        /// </summary>
        private PageInterface thisPage = Config.PAGEINDEX as PageInterface;

        /// <summary>
        /// The callback takes no arguments because every result travels through the SendRequest.
        /// </summary>
        public delegate void BackFun();

        /// <summary>
        /// This constructor leaves every field unset and sends nothing.
        /// </summary>
        public NetThreadSend() { }
        public NetThreadSend(SendRequest sendRequest, BackFun backFun)
        {
            m_sendRequest = sendRequest;
            m_backFun = backFun;
            m_netHttpRequest = new NetHttpRequest(m_sendRequest.url, m_sendRequest.pageType, m_sendRequest.nameValue, new NetHttpRequest.BackFun(GetUrlThread));
            // BeginInvoke only queues the call, so the indicator may appear after the post has
            // already started.
            Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                {
                    if (thisPage != null)
                    {
                        thisPage.StartNetLink();
                    }
                });
            // A request that is not sent (no server set) ends at once with its error code.
            if (!m_netHttpRequest.DoPost())
            {
                GetUrlThread();
            }
        }

        private void GetUrlThread()
        {
            // The error code is copied before any decoding. When it is not 0 nothing is decoded
            // and the result fields keep whatever they held.
            m_sendRequest.errorCode = m_netHttpRequest.m_errorCode;
            if (m_sendRequest.errorCode == 0)
            {
                if (m_sendRequest.pageType == 1)
                {
                    m_sendRequest.recData = recStrDecode(m_netHttpRequest.m_responseData);
                }
                else if (m_sendRequest.pageType == 2)
                {
                    // A reply of "dataerror", in any letter case, gives an empty array. Reply text
                    // not wrapped in the receive tags gives null from recStrDecodeByte.
                    if (!"dataerror".Equals(m_netHttpRequest.m_responseData.ToLower()))
                    {
                        m_sendRequest.recByte = recStrDecodeByte(m_netHttpRequest.m_responseData);
                    }
                    else
                    {
                        m_sendRequest.recByte = new byte[0];
                    }
                }
                else
                {
                    m_sendRequest.recXml = recStrDecodeXml(m_netHttpRequest.m_responseData);
                }
            }
            // The indicator's removal is only queued, so it may run after the callback below has
            // returned.
            Deployment.Current.Dispatcher.BeginInvoke(
                        () =>
                        {
                            if (thisPage != null)
                            {
                                thisPage.ExitNetLink();
                            }
                        });
            m_backFun();
            if (m_sendRequest.recXml != null)
            {
                // The reader is closed after the callback, so nothing can read recXml once the
                // callback has returned.
                m_sendRequest.recXml.Close();
            }
        }

        /// 返回二进制数组
        public static byte[] recStrDecodeByte(String str)
        {
            if (str == null)
            {
                return null;
            }
            if (str.StartsWith(Config.PAGE_FIRST_TAGS_RECEIVE[0]) && str.EndsWith(Config.PAGE_FIRST_TAGS_RECEIVE[1]))
            {
                // Replace removes every occurrence of each tag, not only the leading and trailing
                // ones.
                str = str.Replace(Config.PAGE_FIRST_TAGS_RECEIVE[0], "");
                str = str.Replace(Config.PAGE_FIRST_TAGS_RECEIVE[1], "");
                // The first 35 decoded bytes are dropped: 100 decoded bytes give a 65-byte result.
                // Fewer than 35 bytes makes the array length negative, and the allocation throws.
                int m_index = 35;
                byte[] rawData = Convert.FromBase64String(str);
                byte[] data = new byte[rawData.Length - m_index];
                Array.Copy(rawData, m_index, data, 0, data.Length);
                return data;
            }
            return null;
        }
        public static String recStrDecode(String str)
        {
            if (str == null)
            {
                return null;
            }
            if (str.StartsWith(Config.PAGE_FIRST_TAGS_RECEIVE[0]) && str.EndsWith(Config.PAGE_FIRST_TAGS_RECEIVE[1]))
            {
                str = str.Replace(Config.PAGE_FIRST_TAGS_RECEIVE[0], "");
                str = str.Replace(Config.PAGE_FIRST_TAGS_RECEIVE[1], "");
                // 33 decoded bytes are skipped and the rest is read as UTF-8. Unlike the other two
                // decoders, unmatched tags give an empty string here rather than null.
                int m_index = 33;
                byte[] rawData = Convert.FromBase64String(str);
                return Encoding.UTF8.GetString(rawData, m_index, rawData.Length - m_index);
            }
            return "";
        }
        public static XmlReader recStrDecodeXml(String str)
        {
            if (str == null)
            {
                return null;
            }
            // Only the leading tag is required here; the trailing tag is removed if it is present.
            if (str.StartsWith(Config.PAGE_FIRST_TAGS_RECEIVE[0]))
            {
                str = str.Replace(Config.PAGE_FIRST_TAGS_RECEIVE[0], "");
                str = str.Replace(Config.PAGE_FIRST_TAGS_RECEIVE[1], "");
                int m_index = 33;
                byte[] rawData = Convert.FromBase64String(str);
                String newStr = Encoding.UTF8.GetString(rawData, m_index, rawData.Length - m_index);
                TextReader textReader = new StringReader(newStr);
                // The reader wraps a StringReader over the whole decoded text and starts before
                // the first node.
                return XmlReader.Create(textReader);
            }
            return null;
        }
    }
}
