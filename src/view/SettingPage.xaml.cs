/*
 * Settings page that shows the current auto-refresh interval and the rise/fall colour scheme from
 * UserConfig. It can toggle the colour scheme, reset defaults and open help entries from a list.
 * It registers itself as Config.PAGEINDEX in the constructor and on each Loaded, so StartNetLink
 * and ExitNetLink dim it and open or close the shared Config.popup. Each popup action closes any
 * shown PopupCotainer before opening a new one, so at most one is tracked in pc.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.view.info;

namespace LORVILIA.Code.view
{
    public partial class SettingPage : PhoneApplicationPage,PageInterface
    {
        /// <summary>
        /// Built on every Loaded from strHelp and bound to lbReviews.
        /// </summary>
        public ObservableCollection<Model> m_ReviewList;
        PopupCotainer pc;
        int type = 0;
        public SettingPage()
        {
            Config.PAGEINDEX = this;
            InitializeComponent();
            LoadSetRefreshNum();
            LoadUpDownSetting();
            LoadOrder();
            Menu menu = new Menu(true, true);
              menu.ShowMenu();
             this.ApplicationBar = menu.m_applicationBar;
        }
        /// <summary>
        /// Entry order matches the seconds tested in LoadSetRefreshNum: 0, 10, 15, 30 and 60.
        /// </summary>
        string[] strRefreshNum = { "不自动刷新", "高速型10秒一次", "快速型15秒一次", "标准型30秒一次", "经济型1分钟一次" };
        string[] strUpDownSetting = { "红色涨 绿色跌", "红色跌 绿色涨" };
        /// <summary>
        /// Order matters, because lbReviews_SelectionChanged branches on the index: rows 0, 2 and 3
        /// navigate, and rows 1 and 4 open popups.
        /// </summary>
        string[] strHelp = { "操作指南", "客服电话", "意见反馈", "免责申明", "关于" };
        public void LoadSetRefreshNum()
        {
            // Any other value leaves the label as it was.
            if (UserConfig.AUTO_REFRESH==0)
            {
                RefreshNum.Content=strRefreshNum[0];
            }
            else if (UserConfig.AUTO_REFRESH == 10)
            {
                RefreshNum.Content = strRefreshNum[1];
            }
            else if (UserConfig.AUTO_REFRESH == 15)
            {
                RefreshNum.Content = strRefreshNum[2];
            }
            else if (UserConfig.AUTO_REFRESH == 30)
            {
                RefreshNum.Content = strRefreshNum[3];
            }
            else if (UserConfig.AUTO_REFRESH == 60)
            {
                RefreshNum.Content = strRefreshNum[4];
            }
        }

        private void LoadUpDownSetting()
        {
             // Only 1 shows red for rising; every other value shows the reverse text.
             if (UserConfig.KLINE_COLOR == 1)
            {
                UpDownSetting.Content = strUpDownSetting[0];
            }
             else
             {
                 UpDownSetting.Content = strUpDownSetting[1];
             }
        }
        private void LoadOrder()
        {
        
        }
        private void RefreshNum_Click(object sender, RoutedEventArgs e)
        {
            if (pc != null && pc.IsShown)
            {
                pc.Close();
            }
            pc = new PopupCotainer(this);
            pc.Show(new PopPage(strRefreshNum));
        }

        private void DeleteSetting_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the user confirms with OK.
            if(MessageBox.Show("此次操作，将要恢复系统默认值？","警告",MessageBoxButton.OKCancel)==MessageBoxResult.OK)
            {
                UserConfig.SystemReset();
               // Labels are reloaded so they show the values the reset wrote.
               LoadUpDownSetting();
                LoadSetRefreshNum();
                Config.TOP_BROWSE_STOCK_LIST = new List<string>();
           }
        }

        private void UpDownSetting_Click(object sender, RoutedEventArgs e)
        {

            Button btn=(Button)sender;
            // Flips between 1 and 2; any value other than 1 counts as 2 and becomes 1.
            if (UserConfig.KLINE_COLOR == 1)
            {
                UserConfig.WriteKLineColor(2);
                btn.Content = strUpDownSetting[1];
            }
            else
            {
                UserConfig.WriteKLineColor(1);
                btn.Content = strUpDownSetting[0];
            }
        }

        private void Order_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            if (this.NavigationContext.QueryString.ContainsKey("type"))
            {
                // A query such as ?type=1 opens the second pivot item; a non-numeric value makes
                // int.Parse throw.
                type = int.Parse(this.NavigationContext.QueryString["type"]);
                showItem(type);
            }
            Models models = new Models();
            models.SetHelpData(strHelp);
            m_ReviewList = models.GetReviewList();
            this.lbReviews.DataContext = m_ReviewList;
        }
        public void showItem(int type)
        {
            indexPivot.SelectedIndex=type;
        }
        void PageInterface.StartNetLink()
        {
            // Uses Config.PAGEINDEX rather than this, so it dims whichever page registered last.
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }

        void PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1.0;
            Config.popup.IsOpen = false;
        }

        private void GetSysInfo_Click(object sender, RoutedEventArgs e)
        {
            if (pc != null && pc.IsShown)
            {
                pc.Close();
            }
            pc = new PopupCotainer(this);
            pc.Show(new PopPage());
        }
        /// <summary>
        /// Index of the highlighted row, or -1 when none; it is used to clear that row's background
        /// on the next selection.
        /// </summary>
        int selectIndex = -1;
        private void lbReviews_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbReviews.SelectedItem != null)
            {
                if (selectIndex != -1)
                {
                    (lbReviews.ItemContainerGenerator.ContainerFromIndex(selectIndex) as ListBoxItem).Background = null;
                }
                (lbReviews.ItemContainerGenerator.ContainerFromItem(lbReviews.SelectedItem) as ListBoxItem).Background = new SolidColorBrush(Colors.LightGray);
                selectIndex = lbReviews.SelectedIndex;
                if (selectIndex == 0)
                {
                    this.NavigationService.Navigate(new Uri("/Code/view/info/OperatePage.xaml", UriKind.Relative));
                }
                else if (selectIndex == 4||selectIndex==1)
                {
                    // Popup rows are deselected at once so the same row can be tapped again;
                    // navigation rows stay selected until Unloaded resets them.
                    lbReviews.SelectedIndex = -1;
                    if (pc != null && pc.IsShown)
                    {
                        pc.Close();
                    }
                    pc = new PopupCotainer(this);
                    pc.Show(new PopPage(selectIndex));
                }
                else if (selectIndex == 2)
                {
                    this.NavigationService.Navigate(new Uri("/Code/view/info/IdeaPage.xaml", UriKind.Relative));
                }
                else if (selectIndex == 3)
                {
                    this.NavigationService.Navigate(new Uri("/Code/view/info/TextPage.xaml?id=1", UriKind.Relative));
                }
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing here lets a row tapped before navigating fire SelectionChanged again on
            // return.
            lbReviews.SelectedIndex = -1;
        }


      
    }
}
