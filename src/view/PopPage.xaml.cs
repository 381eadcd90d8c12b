/*
 * Popup page that shows either a selectable list or static information, with its mode kept in
 * nTmp. Mode 0 lists refresh intervals from a string array, mode 2 lists K-line types, and mode 1
 * builds text panels in code for help, contact, or version and server details. Tapping a list
 * entry records selectIndex and highlights it. OKButton_Click then applies the choice for the
 * current mode through the page stored in Config.PAGEINDEX and closes the popup with PopupManager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using LORVILIA.Code.entity;
using LORVILIA.Code.view.stock;
using LORVILIA.Code.util;
using LORVILIA.Code.config;
using LORVILIA.Code.view.ctrl;
using Microsoft.Phone.Controls;

namespace LORVILIA.Code.view
{
    public partial class PopPage : PhoneApplicationPage
    {
        /// <summary>
        /// Mode read by OKButton_Click: 0 for the refresh list, 1 for information only, 2 for the
        /// K-line type list.
        /// </summary>
        private int nTmp; //0 刷新设置
        /// <summary>
        /// Index of the highlighted list entry; it stays -1 until the user taps one, and
        /// OKButton_Click treats -1 as no choice.
        /// </summary>
        private int selectIndex = -1;
        public ObservableCollection<Model> m_ReviewList;

        /// <summary>
        /// Refresh-interval mode: the strings become list items through Models and are bound to
        /// lbReviews, so their order must match the index mapping in OKButton_Click.
        /// </summary>
        public PopPage(string[] strSetting)
        {
            InitializeComponent();
            this.nTmp = 0;
            Models reviewInfoModels = new Models ();
            reviewInfoModels.SetReviewListData(strSetting);
            this.m_ReviewList = reviewInfoModels.GetReviewList();
            this.lbReviews.DataContext = m_ReviewList;
        }

        /// <summary>
        /// Information mode: num 4 builds the about text with Config.VERSION and num 1 the contact
        /// text; any other num inserts an empty panel.
        /// </summary>
        public PopPage(int num)
        {
            InitializeComponent();
            this.nTmp = 1;
            StackPanel tmp = new StackPanel();
            tmp.Orientation = Orientation.Vertical;
            tmp.HorizontalAlignment = HorizontalAlignment.Left;
            tmp.Width = 480;
            if (num == 4)
            {
                TextBlock Msg = new TextBlock();
                Msg.Text = "帮助-关于";
                Msg.Foreground = new SolidColorBrush(Colors.White);
                Msg.TextWrapping = TextWrapping.Wrap;
                Msg.FontSize = 30;
                Msg.Width = 480;
                Msg.Margin = new Thickness(0, 0, 0, 10);
                tmp.Children.Add(Msg);
                Border borderTop = new Border();
                borderTop.BorderBrush = new SolidColorBrush(Colors.Gray);
                borderTop.Width = 480;
                borderTop.BorderThickness = new Thickness(0, 1, 0, 1);
                tmp.Children.Add(borderTop);
                TextBlock Msg2 = new TextBlock();
                Msg2.Text = "远航金融信息服务平台";
                Msg2.FontSize = 30;
                Msg2.Width = 480;
                Msg2.Foreground = new SolidColorBrush(Colors.White);
                tmp.Children.Add(Msg2);
                Msg2.Margin = new Thickness(0, 0, 0, 10);
                TextBlock Msg3 = new TextBlock();
                Msg3.Text = "版本：";
                Msg3.FontSize = 30;
                Msg3.Width = 480;
                Msg3.Foreground = new SolidColorBrush(Colors.White);
                tmp.Children.Add(Msg3);
                Msg3.Margin = new Thickness(0, 0, 0, 10);
                TextBlock Msg4 = new TextBlock();
                Msg4.Text = Convert.ToString(Config.VERSION);
                Msg4.FontSize = 30;
                Msg4.Width = 480;
                Msg4.Foreground = new SolidColorBrush(Colors.White);
                tmp.Children.Add(Msg4);
                Msg4.Margin = new Thickness(0, 0, 0, 10);
                TextBlock Msg5 = new TextBlock();
                Msg5.Text = "(C)远航信息科技版权所有";
                Msg5.FontSize = 30;
                Msg5.Foreground = new SolidColorBrush(Colors.White);
                Msg5.Width = 480;
                tmp.Children.Add(Msg5);
                Msg5.Margin = new Thickness(0, 0, 0, 10);
            }
            else if (num == 1)
            {
                TextBlock Msg = new TextBlock();
                Msg.Text = "帮助-客服电话";
                Msg.FontSize = 30;
                Msg.Foreground = new SolidColorBrush(Colors.White);
                Msg.Width = 480;
                tmp.Children.Add(Msg);
                Msg.Margin = new Thickness(0, 0, 0, 10);
                Border borderTop = new Border();
                borderTop.BorderBrush = new SolidColorBrush(Colors.Gray);
                borderTop.Width = 480;
                borderTop.BorderThickness = new Thickness(0, 1, 0, 1);
                tmp.Children.Add(borderTop);
                TextBlock Msg2 = new TextBlock();
                Msg2.Text = "客服电话：010-55501234";
                Msg2.FontSize = 30;
                Msg2.Width = 480;
                Msg2.Foreground = new SolidColorBrush(Colors.White);
                tmp.Children.Add(Msg2);
                Msg2.Margin = new Thickness(0, 0, 0, 10);
            }
            // Inserted at index 0 so the built text comes before any children versions already
            // holds.
            this.versions.Children.Insert(0, tmp);
        }

        /// <summary>
        /// Information mode showing Config.VERSION and the current SERVER1 and SERVER2 values,
        /// which ServiceSetting can change at run time.
        /// </summary>
        public PopPage()
        {
            InitializeComponent();
            this.nTmp = 1;
            StackPanel tmp = new StackPanel();
            tmp.Orientation = Orientation.Vertical;
            tmp.HorizontalAlignment = HorizontalAlignment.Left;
            tmp.Width = 480;
            TextBlock Msg = new TextBlock();
            Msg.Text = "版本信息为：" + Convert.ToString(Config.VERSION);
            Msg.TextWrapping = TextWrapping.Wrap;
            Msg.Foreground = new SolidColorBrush(Colors.White);
            Msg.FontSize = 30;
            Msg.Width = 480;
            Msg.Margin = new Thickness(0, 0, 0, 10);
            tmp.Children.Add(Msg);
            TextBlock Msg1 = new TextBlock();
            Msg1.Text = "servers1：" + Convert.ToString(Config.SERVER1);
            Msg1.FontSize = 30;
            Msg1.Foreground = new SolidColorBrush(Colors.White);
            Msg1.Width = 480;
            tmp.Children.Add(Msg1);
            Msg1.Margin = new Thickness(0, 0, 0, 10);
            TextBlock Msg2 = new TextBlock();
            Msg2.Text = "servers2：" + Convert.ToString(Config.SERVER2);
            Msg2.FontSize = 30;
            Msg2.Foreground = new SolidColorBrush(Colors.White);
            Msg2.Width = 480;
            tmp.Children.Add(Msg2);
            Msg2.Margin = new Thickness(0, 0, 0, 10);
            this.versions.Children.Insert(0, tmp);
        }

        /// <summary>
        /// Same list setup as the first constructor, but nTmp is set to 2, so OK applies the chosen
        /// index as a K-line type.
        /// </summary>
        public PopPage(string[] strSetting, bool Kbool)
        {
            InitializeComponent();
            this.nTmp = 2;
            Models reviewInfoModels = new Models();
            reviewInfoModels.SetReviewListData(strSetting);
            this.m_ReviewList = reviewInfoModels.GetReviewList();
            this.lbReviews.DataContext = m_ReviewList;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            switch (nTmp)
            { 
                // Indices 0 to 4 map to refresh values 0, 10, 15, 30 and 60; with no selection
                // nothing is written, yet the settings page is still told to reload.
                case 0:
                    switch (selectIndex)
                    {
                        case 0:
                            UserConfig.WriteRefresh(0);
                            break;
                        case 1:
                            UserConfig.WriteRefresh(10);
                            break;
                        case 2:
                            UserConfig.WriteRefresh(15);
                            break;
                        case 3:
                            UserConfig.WriteRefresh(30);
                            break;
                        case 4:
                            UserConfig.WriteRefresh(60);
                            break;
                        default:
                            break;
                    }
                    // Requires the page in Config.PAGEINDEX to be a SettingPage; any other page
                    // type makes this cast throw InvalidCastException.
                    if (Config.PAGEINDEX != null)
                    {
                        ((SettingPage)Config.PAGEINDEX).LoadSetRefreshNum();
                    }
                    break;
                case 2:
                    // Config.PAGEINDEX must be a StockDetailPage here, and the chosen index is
                    // passed on unchanged as the K-line type.
                    if (selectIndex != -1)
                    {
                        Ctrl_KLinePage Page = ((Code.view.stock.StockDetailPage)Config.PAGEINDEX).ctrl_KLinePage;
                        if (Page != null)
                        {
                            Page.ShowKlineType(selectIndex);
                        }
                    }
                    break;
                default:
                    break;
            }
            // Runs in every mode, so OK always closes the popup, even when nothing was applied.
            PopupManager.CloseMeAsPopup(this);
        }

        private void lbReviews_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The previous entry's background is cleared before the new one is painted purple, so
            // at most one entry stays highlighted; selectIndex is updated last because the
            // clearing step needs the old index.
            if (this.lbReviews.SelectedItem != null)
            {
                if (selectIndex!=-1)
                {
                    (lbReviews.ItemContainerGenerator.ContainerFromIndex(selectIndex) as ListBoxItem).Background=null;
                }
                
                (this.lbReviews.ItemContainerGenerator.ContainerFromItem(this.lbReviews.SelectedItem) as ListBoxItem).Background = new SolidColorBrush(Colors.Purple);
                selectIndex = lbReviews.SelectedIndex;
            }
        }
    }
}
