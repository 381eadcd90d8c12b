/*
 * Holds one information item as received: text fields for id, type, title, content, time and url,
 * an optional image, and flags with addresses for moving to the previous and next item.
 */
using System.Windows.Controls;
namespace LORVILIA.Code.entity
{
    public class Infomation
    {
        public  string id{get;set;}
        public string type { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string datetime { get; set; }
        public string url { get; set; }
        public Image imageData { get; set; }

        public int isMultiPageFlag { get; set; }//是否有多条新闻
        public int nextFlag { get; set; }
        public string nextAd { get; set; }
        public int preFlag { get; set; }
        public string preAd { get; set; }
    }
}
