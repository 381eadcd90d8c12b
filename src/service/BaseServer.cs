/*
 * Base for request services. A subclass calls Start with a url, and when the reply callback runs
 * with an error code of 0, its overridden GetRes reads the reply from sendRequest.
 */
using LORVILIA.Code.entity;
using LORVILIA.Code.config;

namespace LORVILIA.Code.service
{
    public class BaseServer
    {
        NetThreadSend netThreadSend;
        protected SendRequest sendRequest;

        public BaseServer()
        {            
        }
        
        protected void Start(string url)
        {
            this.Start(url, 3);
        }

        /// <summary>
        /// If the network check or the application status flag fails, no request is built and
        /// GetRes is never called.
        /// </summary>
        protected void Start(string url, int type)
        {
            if (NetManager.GetNetInfo() && MobileConfig.APPLICATION_STATUES)
            {

                sendRequest = new SendRequest(url, type);
                netThreadSend = new NetThreadSend(sendRequest, new NetThreadSend.BackFun(CallBack));
            }
        }

        private void CallBack()
        {
            // Replies of two requests of one server may land at once; they are read one at a time.
            lock (this)
            {
                if (sendRequest.errorCode == 0)
                {
                    GetRes();
                }
            }
        }

        protected virtual void GetRes()
        {
        }
    }
}
