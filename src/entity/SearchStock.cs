/*
 * Result of a search or column request. stockList keeps the parsed items in document order.
 * SearchStockServer fills the pre and nxt fields from the attributes of the pre and nxt elements
 * and totalNum from the total element. DeepDataTitleServer fills only stockList.
 */
using System.Collections.Generic;

namespace LORVILIA.Code.entity
{
    /// <summary>
    /// 解析stock_search接口搜出来的股票和联想关键字数据
    /// </summary>
    public class SearchStock
    {
        public List<Message> stockList;

        public SearchStock()
        {
            stockList = new List<Message>();
        }

        public int preFlag
        {
            set;
            get;
        }

        public int preFirstNum
        {
            set;
            get;
        }

        public int preLastNum
        {
            set;
            get;
        }

        public string preAd
        {
            set;
            get;
        }

        public int nxtFlag
        {
            set;
            get;
        }

        public int nxtFirstNum
        {
            set;
            get;
        }

        public int nxtLastNum
        {
            set;
            get;
        }

        public string nxtAd
        {
            set;
            get;
        }

        public int totalNum
        {
            set;
            get;
        }
    }
}
