/*
 * Extends StockArray with paging data. For both the previous page and the next page it keeps a
 * flag, the first and last numbers and an address, and it also keeps a total count.
 */
using System.Windows.Controls;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class SortStockArray:StockArray
    {
        public int preFlag { get; set; }
        public int preFirstNum {get;set;}
        public int preLastNum {get;set;}
        public string preAd { get; set; }

        public int nxtFlag { get; set; }
        public int nxtFirstNum {get;set;}
        public int nxtLastNum {get;set;}
        public string nxtAd { get; set; }
        public int totalNum { get; set; }
    }
}
