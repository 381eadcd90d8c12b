/*
 * Shows a stock's news categories as a row of buttons above a list of that category's articles.
 * ShowTabNews asks DetailNewsServer for the categories, and SetTabListData rebuilds one button per
 * category on the UI thread, highlights the one at m_Index and binds its columns to TabList.
 * Clicking a button moves m_Index and rebinds the list. Choosing an article copies the whole
 * category into Config so the detail page can step through it, then navigates there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using LORVILIA.Code.service.info;
using LORVILIA.Code.entity;
using LORVILIA.Code.util;
using LORVILIA.Code.view.info;
using LORVILIA.Code.config;

namespace LORVILIA.Code.view.Ctrl
{
    public partial class Ctrl_Tab : UserControl
    {
        /// <summary>
        /// Holds the category buttons themselves, in the same order as newsList, so one index or
        /// one button Tag selects both.
        /// </summary>
        private List<Button> listBorder = new List<Button>();

        public ObservableCollection<Model> m_ReviewList;
        private List<DetailNewsObj> newsList;//资讯栏目分类列表

        public DetailNewsServer detailNewsServer;
        /// <summary>
        /// The selected category. It is kept across reloads, so a later SetTabListData highlights
        /// the same position.
        /// </summary>
        private int m_Index = 0;

        public Ctrl_Tab()
        {
            InitializeComponent();
            detailNewsServer = new DetailNewsServer(SetTabListData);//获取资讯栏目分类列表
        }

        //个股资讯栏目列表被选中
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = TabList.SelectedIndex;
            // A negative index means nothing is selected, so nothing is opened.
            if (index < 0)
            {
                return;
            }
            SetAllInfomationList(newsList[m_Index], index);     //把数据设置到公共类里面，以便在详细页面点击下一页和上一页
            string url = "/Code/view/info/InfoTextPage.xaml?ad=";
            url += LORVILIA.Code.util.Util.AdToURL(newsList[m_Index].newsColumn[index].ad);//后台给的AD转换成需要连接的AD
            if (url != null || !url.Equals(""))
            {
                // Navigation goes through the app's root frame, since a UserControl has no
                // NavigationService of its own.
                PhoneApplicationFrame frame = (Application.Current as App).RootFrame;
                frame.Navigate(new Uri(url, UriKind.Relative));//跳转到详细资讯页面
            }
        }
        //设置所有资讯标题列表
        private void SetAllInfomationList(DetailNewsObj detailNewsObj, int index)
        {
            if (detailNewsObj != null)
            {
                List<Infomation> infolist = new List<Infomation>();
                for (int i = 0; i < detailNewsObj.newsColumn.Count; i++)
                {
                    NewsColumn col = detailNewsObj.newsColumn[i];
                    Infomation info = new Infomation();
                    info.title = col.name;
                    // The column's type holds the citem's date attribute as read by
                    // DetailNewsServer, so it becomes the date text.
                    info.datetime = col.type;
                    info.url = col.ad;
                    infolist.Add(info);
                }
                Config.INDEX_INFO_SELECTED = index;     //设置游标，指向进入详细资讯页面一个
                Config.INDEX_INFO_LIST = infolist;
            }
        }

        //获取当前个股资讯
        public void ShowTabNews(string stockID)
        {
            if (stockID != null)
            {
                detailNewsServer.Run(stockID);//获取资讯栏目列表中的stockId在 服务器已经限制
            }
        }
        private void SetTabListData(List<DetailNewsObj> newsList)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                this.newsList = newsList;
                // The button list and the panel are both cleared first, so a repeated load does
                // not add a second row of buttons.
                listBorder.Clear();
                InfoBtn.Children.Clear();
                for (int i = 0; i < newsList.Count; i++)
                {
                    Button btn1 = new Button();//按钮
                    btn1.Content = newsList[i].title;
                    btn1.Height = 50;
                    btn1.Tag = i;
                    btn1.FontSize = 26;
                    // The 456 width is shared by integer division: four categories give 114 each
                    // and five give 91. An empty list makes no buttons, so no division happens.
                    btn1.Width = 456 / newsList.Count;
                    btn1.Style = Application.Current.Resources["ButtonStyle1"] as Style;
                    btn1.Click += new RoutedEventHandler(btn1_Click);
                    btn1.Foreground = new SolidColorBrush(Colors.White);
                    // Each button sits in its own Border, which adds a bottom margin of 10.
                    Border border = new Border();//边框 方便对选中的按钮边框设置
                    border.Height = 50;
                    border.Width = 456 / newsList.Count;
                    border.Margin = new Thickness(0, 0, 0, 10);
                    border.Child = btn1;
                    listBorder.Add(btn1);
                    InfoBtn.Children.Add(border);//加到容器
                    if (i == m_Index)
                    {
                        listBorder[i].Foreground = new SolidColorBrush(Colors.Yellow);
                        //设置栏目
                        Models m = new Models();
                        m.SetTabListData(newsList[i].newsColumn);
                        m_ReviewList = m.GetReviewList();
                        TabList.DataContext = m_ReviewList;
                    }
                }
            });
        }
        //个股资讯栏目按钮
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            m_Index = (int)btn.Tag;
            // Every button is repainted, so only the chosen one stays yellow.
            for (int i = 0; i < listBorder.Count; i++)
            {
                if (i == m_Index)
                {
                    listBorder[m_Index].Foreground = new SolidColorBrush(Colors.Yellow);
                }
                else
                {
                    listBorder[i].Foreground = new SolidColorBrush(Colors.White);
                }
            }
            //设置栏目
            Models m = new Models();
            m.SetTabListData(newsList[m_Index].newsColumn);
            m_ReviewList = m.GetReviewList();
            TabList.DataContext = m_ReviewList;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
