/*
 * Starts a request with page type 2 as soon as it is built and decodes the binary reply into
 * Config.MYSTOCKLIST. The reply holds a two-byte unsigned value, then repeated entries of a
 * two-byte length and that many string bytes. On success Config.INITSELFSTOCK_OK becomes true; a
 * non-zero errorCode records 031 and sets the flag false.
 */
using System.Windows.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.util;

namespace LORVILIA.Code.service.stock
{
    /// <summary>
    /// 获取自选股股票列表的通讯类
    /// </summary>
    public class MyStockListServer : BaseServer
    {
        public MyStockListServer()
        {
            Start(ConfigStr.MY_STOCK_ID_LIST_URL, 2);
        }

        protected override void GetRes()
        {
            if (sendRequest.errorCode == 0)
            {
                
                int recLen = sendRequest.recByte.Length;
                if(recLen>0)
                {
                    int startPos = 0;
                    int count = DecodeData.DecodeUShort(sendRequest.recByte, startPos);
                    startPos += 2;

                    // The first value is compared with the read offset, so it marks the byte
                    // offset where decoding stops rather than a number of entries. For example,
                    // with value 10 and two entries "AB": the offset goes 2, then 6, then 10, and
                    // the loop stops. Names are appended without clearing the list first.
                    while (startPos < count)
                    {
                        int strLen = DecodeData.DecodeShort(sendRequest.recByte, startPos);
                        startPos += 2;

                        string strName = DecodeData.DecodeString(sendRequest.recByte, startPos, strLen);
                        startPos += strLen;
                        Config.MYSTOCKLIST.Add(strName);
                    }
                    
                }
                Config.INITSELFSTOCK_OK = true;
            }
            else
            {
                MobileConfig.NET_ERROR_CODE = "031";
                Config.INITSELFSTOCK_OK = false;
            }
        }
    }
}
