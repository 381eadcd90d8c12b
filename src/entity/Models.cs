/*
 * Turns several kinds of source lists into Model rows inside one ObservableCollection, ReviewList,
 * which a list control can bind to. No Set method clears the collection; each only appends, so
 * calling two of them, or one twice, joins their rows into one list. Each method fills a different
 * Model property. SetDeepDataTitle keeps only the entries whose msg is "#".
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using System.Collections.Generic;

namespace LORVILIA.Code.entity
{
    public class Models
    {
        public ObservableCollection<Model> ReviewList { get; set; }

        public Models()
        {
            ReviewList = new ObservableCollection<Model>();
        }

        public void SetReviewListData(String[] strReview)
        {
            for (int i = 0; i < strReview.Length; i++)
            {
                Model m = new Model();
                m.SetTitle = strReview[i];
                ReviewList.Add(m);
            }
        }

        public void SetHelpData(String[] strReview) {
            for (int i = 0; i < strReview.Length; i++)
            {
                Model m = new Model();
                m.SetTitleHelp = strReview[i];
                ReviewList.Add(m);
            }
        }

        public void SetTabListData(List<NewsColumn> infomation)
        {
            for (int i = 0; i < infomation.Count; i++)
            {
                Model m = new Model();
                m.SearchInfoFirstTitle = infomation[i].name;
                m.SearchInfoSecondTitle = infomation[i].type;
                ReviewList.Add(m);
            }
        }
        
        public void SetSearchStockData(SearchStock strReview) {
            List<Message> stock = strReview.stockList;
            for (int i = 0; i < stock.Count; i++)
            {
                Model m = new Model();
                m.SearchStockName = stock[i].msg;
                m.SearchStockNode = stock[i].code;
                // The row icon depends on whether the code is already in the user's stock list:
                // the delete icon if it is there, the add icon if not.
                if (LORVILIA.Code.util.MyStockOp.IsMyStock(stock[i].code))
                {
                    m.searchImagePath = "/Image/delMyStock.png";
                }
                else
                {
                    m.searchImagePath = "/Image/addMyStock.png";
                }
                ReviewList.Add(m);
            }
        }
        public void SetDeepDataTitle(SearchStock strReview)
        {
            List<Message> infoList = strReview.stockList;
            for (int i = 0; i < infoList.Count; i++)
            {
                Model m = new Model();
                // Only entries whose msg is exactly "#" become rows, and their code is used as the
                // title. For example, the entries (#,A), (x,B), (#,C) give two rows, A and C.
                if ("#".Equals(infoList[i].msg))
                {
                    m.DeepDataTitle = infoList[i].code;
                    ReviewList.Add(m);
                }
            }
        }

        public void F10DataTitle(InfoListObj strReview)
        {
            List<Infomation> infoList = strReview.infoList;
            for (int i = 0; i < infoList.Count; i++)
            {
                Model m = new Model();
                m.F10DataTitle = infoList[i].title;
                ReviewList.Add(m);
            }
        }
        public ObservableCollection<Model> GetReviewList()
        {
            // The constructor sets ReviewList, so this returns the collection unless a caller has
            // since set the property to null.
            if (ReviewList != null)
            {
                 return ReviewList;
            }
            else
            {
                return null;
            }
        }
    }
}
