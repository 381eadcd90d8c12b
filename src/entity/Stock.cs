/*
 * Pairs a stock code with its display name as two settable strings.
 */
namespace LORVILIA.Code.entity
{
    /// <summary>
    /// 股票
    /// </summary>
    public class Stock
    {
        public string stockCode
        {
            get;
            set;
        }

        public string stockName
        {
            get;
            set;
        }
    }
}
