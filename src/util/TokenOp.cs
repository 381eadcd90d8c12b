/*
 * Fetches a session token and server settings, sending the CVER, VER and FK headers from Config.
 * GetToken does this through WebClient, and GetTokenInfo through an empty HttpWebRequest POST.
 * Both return before the reply arrives and end in DecXml, which writes the values into static
 * Config fields and sets Config.HASTOKEN, so callers must read those fields only after a callback
 * has run. MobileConfig.NET_ERROR_CODE reports the failing stage. "011" means the transfer failed,
 * "012" means a bad response (plus a parse failure on the WebClient path), and "013" means a
 * nonzero result from the server.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml;
using System.IO;
using LORVILIA.Code.config;

namespace LORVILIA.Code.util
{
    public class TokenOp
    {
        public TokenOp()
        {
            
        }

        public void GetToken()
        {
            WebClient web = new WebClient();
            // The handler is attached before the download starts, so the completion is always
            // delivered to TokenComplete.
            web.DownloadStringCompleted += new DownloadStringCompletedEventHandler(TokenComplete);
            Uri uri = new Uri(Config.TOKEN_URL);
            web.Headers["CVER"] = Config.CVER;
            web.Headers["VER"] = Config.VERSION;
            web.Headers["FK"] = Config.AUTHENTICATION_CODE;
            web.DownloadStringAsync(uri);
        }

        public void TokenComplete(object sender, DownloadStringCompletedEventArgs e)
        {
            // Cancellation and transfer errors both give "011". e.Result is read only on this
            // branch because reading it after an error throws.
            if (!e.Cancelled && e.Error == null)
            {
                try
                {
                    // An exception while parsing is reported as "012" here, unlike
                    // ResponseCallback, which reports it as "011".
                    DecXml(e.Result);
                }
                catch
                {
                    MobileConfig.NET_ERROR_CODE = "012";
                    Config.HASTOKEN = false;
                }
            }
            else
            {
                MobileConfig.NET_ERROR_CODE = "011";
                Config.HASTOKEN = false;
            }
        }

        /// <summary>
        /// The request is sent in two async steps, RequestSendCallBack and then ResponseCallback,
        /// and the request object travels between them in AsyncState.
        /// </summary>
        public void GetTokenInfo()
        {
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(Config.TOKEN_URL));
            webRequest.Headers["CVER"] = Config.CVER;
            webRequest.Headers["VER"] = Config.VERSION;
            webRequest.Headers["FK"] = Config.AUTHENTICATION_CODE;
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded;charset=UTF_8";
            webRequest.BeginGetRequestStream(new AsyncCallback(RequestSendCallBack), webRequest);
        }

        private void RequestSendCallBack(IAsyncResult ar)
        {
            HttpWebRequest webRequest = (HttpWebRequest)ar.AsyncState;
            // Nothing is written: the request stream is closed empty before the response is asked
            // for. A failure here counts as a network failure, "011".
            try
            {
                webRequest.EndGetRequestStream(ar).Close();
                webRequest.BeginGetResponse(new AsyncCallback(ResponseCallback), webRequest);
            }
            catch
            {
                MobileConfig.NET_ERROR_CODE = "011";
                Config.HASTOKEN = false;
            }
        }

        private void ResponseCallback(IAsyncResult ar)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)ar.AsyncState;
                // Any exception in this block, including one thrown by DecXml, reaches the catch
                // below and is reported as "011".
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.EndGetResponse(ar);
                if (webResponse != null)
                {
                    // Any status other than 200 OK gives "012", and its body is not parsed.
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream sResponse = webResponse.GetResponseStream())
                        {
                            using (StreamReader sReader = new StreamReader(sResponse))
                            {
                                String responseString = sReader.ReadToEnd();
                                DecXml(responseString);
                                sReader.Close();
                            }
                            sResponse.Close();
                        }
                    }
                    else
                    {
                        MobileConfig.NET_ERROR_CODE = "012";
                        Config.HASTOKEN = false;
                    }
                    webResponse.Close();
                }
                else
                {
                    MobileConfig.NET_ERROR_CODE = "012";
                    Config.HASTOKEN = false;
                }
            }
            catch
            {
                MobileConfig.NET_ERROR_CODE = "011";
                Config.HASTOKEN = false;
            }
        }

        /// <summary>
        /// Remembers the most recent element name and applies each text node to the matching Config
        /// field, comparing names case-insensitively; text under any other element is ignored. The
        /// name is not cleared at end tags, so text after a closed element is still credited to it.
        /// Fields are written even when the result later fails. For example,
        /// &lt;result&gt;0&lt;/result&gt;&lt;token&gt;abc&lt;/token&gt; sets Config.TOKEN to abc
        /// and HASTOKEN to true, while &lt;result&gt;5&lt;/result&gt; gives "013".
        /// </summary>
        private void DecXml(String str)
        {
            TextReader textReader = new StringReader(str);
            XmlReader reader = XmlReader.Create(textReader);
            // Starts at 0, so a reply with no result element counts as success; an unparsable
            // value becomes -1 and fails.
            int result = 0;
            String name = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    name = reader.Name;
                }
                if (reader.NodeType == XmlNodeType.Text)
                {
                    if (name.ToLower().Equals("result"))
                    {
                        try
                        {
                            result = int.Parse(reader.Value);
                        }
                        catch
                        {
                            result = -1;
                        }
                    }
                    else if (name.ToLower().Equals("msisdn"))
                    {
                        Config.MSISDN = reader.Value;
                    }
                    else if (name.ToLower().Equals("server1"))
                    {
                        Config.SERVER1 = reader.Value;
                    }
                    else if (name.ToLower().Equals("msdn"))
                    {
                        Config.MSDN = reader.Value;
                    }
                    else if (name.ToLower().Equals("token"))
                    {
                        Config.TOKEN = reader.Value;
                    }
                    else if (name.ToLower().Equals("server2"))
                    {
                        Config.SERVER2 = reader.Value;
                    }
                }

            }
            if (result == 0)
            {
                Config.HASTOKEN = true;
            }
            else
            {
                MobileConfig.NET_ERROR_CODE = "013";
                Config.HASTOKEN = false;
            }
        }
    }
}
