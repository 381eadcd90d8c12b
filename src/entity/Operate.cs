/*
 * Plain data holders: an entry with a title, url, isChild flag and a list of child title/url
 * pairs, and an InfoColumn whose NewsColumn list starts empty, which DetailNewsObj extends with a
 * title.
 */
using System;
using System.Collections.Generic;

namespace LORVILIA.Code.entity
{
    public class Operate
    {
        public String title { get; set; }
        public String url { get; set; }
        public bool isChild { get; set; }
        public List<OperateChild> opChild { get; set; }
    }

    public class OperateChild
    {
        public String title { get; set; }
        public String url { get; set; }
    }

    public class InfoColumn
    {
        // 资讯栏目
        public List<NewsColumn> newsColumn;

        public InfoColumn()
        {
            this.newsColumn = new List<NewsColumn>();
        }
    }


    public class DetailNewsObj : InfoColumn
    {
        public String title { get; set; }

    }
}
