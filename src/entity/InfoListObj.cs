/*
 * Carries a list of Infomation entries with paging fields for the previous and next pages and a
 * total count. All fields are public and set by callers, and the constructor only creates the
 * empty list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LORVILIA.Code.entity
{
    public class InfoListObj
    {
        /// <summary>
        /// Created empty by the constructor, so callers can add to it at once.
        /// </summary>
        public List<Infomation> infoList;
        public InfoListObj()
        {
            infoList = new List<Infomation>();
        }
        public int preFlag { get; set; }
        public int preFirstNum { get; set; }
        public int preLastNum { get; set; }
        public string preAd { get; set; }

        public int nxtFlag { get; set; }
        public int nxtFirstNum { get; set; }
        public int nxtLastNum { get; set; }
        public string nxtAd { get; set; }

        public int totalNum { get; set; }
    }
}
