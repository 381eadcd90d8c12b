/*
 * Sends one POST asynchronously. DoPost gathers the parameters, and CreateSend sets the headers
 * and asks for the request stream. RequestSendCallBack then writes the body built by GetPostData
 * and asks for the response, and ResponseCallback stores the reply text. Both callbacks end by
 * calling the BackFun given to the constructor, with m_reError and m_errorCode telling success
 * from failure, and m_live stays false from the start of a send until that callback returns.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Xml;
using LORVILIA.Code.util;
using LORVILIA.Code.config;

namespace LORVILIA.Code.service
{
    public class NetHttpRequest:NetHttpBase
    {
        //线程调用监听响应的委托方法
        public delegate void BackFun();
        //回调函数对象
        private BackFun m_backFun;

        /*成员变量*/
        private string[,] m_nameValue;
        private int m_responseType;

        public string m_responseData { get; set; }

        public XmlReader m_responseXML { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        /// <param name="backFun"></param>
        public NetHttpRequest(string url, int type, BackFun backFun)
            : base(url)
        {
            m_responseType = type;
            this.m_backFun = backFun;
        }

        public NetHttpRequest(string url, int type, string[,] nameValue, BackFun backFun)
            : base(url)
        {
            m_responseType = type;
            this.m_nameValue = nameValue;
            this.m_backFun = backFun;
        }

        /*构造方法结束*/
        public bool DoPost(string[,] nameValue)
        {
            this.m_nameValue = nameValue;
            return this.DoPost();
        }

        public bool DoPost()
        {
            if (this.m_url != null)
            {
                // Parameters in the url's query string, when there are any, replace the ones set
                // before, including a list passed to DoPost(nameValue).
                int i = this.m_url.IndexOf("?");
                if (i > 0)
                {
                    string nameValues = this.m_url.Substring(i + 1);
                    this.m_nameValue = Util.ParseVar(nameValues);
                }
            }
            return this.CreateSend();
        }

        private bool CreateSend()
        {
            // On the two early returns no callback is made, so the false result is the only report
            // of failure.
            m_live = false;
            if (m_reError == true)
            {
                return false;
            }
            if (string.IsNullOrEmpty(m_url))
            {
                return false;
            }
            
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(m_url));
            request.Headers["token"] = Config.TOKEN;
            request.Headers["CVER"] = Config.CVER;
            request.Headers["VER"] = Config.VERSION;
            request.Headers["FK"] = Config.AUTHENTICATION_CODE;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=UTF_8";

            // True here only means the send was started; the outcome arrives through the
            // callbacks.
            request.BeginGetRequestStream(new AsyncCallback(RequestSendCallBack), request);
            return true;
        }

        private void RequestSendCallBack(IAsyncResult ar)
        {
            HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
            // The body is the UTF-8 bytes of the page text from GetPostData, built from
            // m_nameValue as it stands when the stream becomes ready.
            byte[] data =encode.GetBytes(GetPostData(this.m_nameValue));
            string s = Convert.ToBase64String(data);
            // A failure before the response is asked for ends the request as ResponseCallback does.
            try
            {
                Stream postStream = request.EndGetRequestStream(ar);           
                postStream.Write(data, 0, data.Length);
                postStream.Close();
                request.BeginGetResponse(new AsyncCallback(this.ResponseCallback), request);
            }
            catch
            {
                m_reError = true;
                m_errorCode = 2;
                m_backFun();
                m_live = true;
            }
        }

        private void ResponseCallback(IAsyncResult ar)
        {

            try
            {
                HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);
                if (response != null)
                {
                    // Only a 200 reply is read. Any other status leaves m_responseData as it was
                    // and sets no error flag.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (StreamReader streamReader = new StreamReader(stream))
                            {
                                m_responseData = streamReader.ReadToEnd();
                                streamReader.Close();
                            }
                            stream.Close();
                        }
                    }
                    response.Close();
                }
            }
            catch  
            {
                m_reError = true;
                m_errorCode = 2;
            }
            finally
            {
                // Runs after success and after failure alike, so the callback is made once per
                // response attempt, and m_live turns true only after it returns.
                m_backFun();
                m_live = true;
            }
        }
    }
}
