/*
 * A page that fetches a list of deep-data titles when it loads, binds them to DeepDataList, and on
 * a tap passes the matching detail messages to the detail page through Config. The fetch result
 * arrives in BackInfoData, which keeps it for the selection handler. The page also registers
 * itself as Config.PAGEINDEX, so the network start and end hooks can dim it and show the shared
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.entity;
using System.Collections.ObjectModel;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.util;
using System.Windows.Documents;
using System.Windows.Automation;
using System.Windows.Media;

namespace LORVILIA.Code.view.stock
{
    public partial class DeepDataPage : PhoneApplicationPage, PageInterface
    {
        /// <summary>
        /// Fetcher created with BackInfoData as its result callback.
        /// </summary>
        DeepDataTitleServer deepDataTitleServer;
        /// <summary>
        /// Last fetched result; the selection handler filters its stockList, so a tap needs a
        /// completed fetch.
        /// </summary>
        SearchStock searchDeepDataTitleObj;
        /// <summary>
        /// Index of the highlighted row; -1 before any selection.
        /// </summary>
        private int m_Index = -1;

        // 数据源
        public ObservableCollection<Model> m_ReviewList;

        // 构造函数
        public DeepDataPage()
        {
            InitializeComponent();

            /**
             * 初始化传递对象 并且放入config
             */
            Config.PAGEINDEX = this;

            // 初始化深道数据抓取对象
            deepDataTitleServer = new DeepDataTitleServer(new DeepDataTitleServer.BackFun(BackInfoData));

            // 设置菜单
            Menu menu = new Menu(true, true);
            menu.ShowMenu();
            this.ApplicationBar = menu.m_applicationBar;
        }

        /**
         * 这个函数是返回值之后的回调函数
         * @param infoListObj     返回的结果
         */
        public void BackInfoData(SearchStock infoListObj)
        {
            searchDeepDataTitleObj = infoListObj;
            Models models = new Models();
            // Building and binding the list are posted to the UI thread through the dispatcher,
            // whichever thread delivers the result.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                models.SetDeepDataTitle(searchDeepDataTitleObj);
                m_ReviewList = models.GetReviewList();
                this.DeepDataList.DataContext = m_ReviewList;
            });
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Set again on each load, so the hooks act on this page once it is back in front.
            Config.PAGEINDEX = this;
            String url = ConfigStr.DEEP_DATA_URL;
            deepDataTitleServer.Run(url);   
        }

        void PageInterface.StartNetLink()
        {
            // Half opacity and the open shared popup mark a running request; ExitNetLink restores
            // both.
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }

        void PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1.0;
            Config.popup.IsOpen = false;
        }

        private void DeepDataList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DeepDataList.SelectedItem != null)
            {
                // Clears the highlight of the previously chosen row, when it still has a container,
                // before marking the new one purple.
                if(m_Index != -1)
                {
                    ListBoxItem lastItem = this.DeepDataList.ItemContainerGenerator.ContainerFromIndex(this.m_Index) as ListBoxItem;
                    if (lastItem != null)
                    {
                        lastItem.Background = null;
                    }
                }
                ListBoxItem item = this.DeepDataList.ItemContainerGenerator.ContainerFromItem(this.DeepDataList.SelectedItem) as ListBoxItem;
                item.Background = new SolidColorBrush(Colors.Purple);
                
                m_Index = this.DeepDataList.SelectedIndex;

                // Detail messages are linked to a title through their parent field; selecting row
                // 2 collects every message whose parent is 2.
                List<Message> list = searchDeepDataTitleObj.stockList;
                List<Message> list1 = new List<Message>();
                for(int i = 0; i < list.Count; i++)
                {
                    if(list[i].parent == m_Index)
                    {
                        list1.Add(list[i]);
                    }
                }

                // The list is stored in Config before navigating, because the URI carries no
                // parameters.
                Config.DEP_INFO_LIST = list1;
                PhoneApplicationFrame rootFrame = (Application.Current as App).RootFrame;
                rootFrame.Navigate(new System.Uri("/Code/view/stock/DepthDataDetailPage.xaml", UriKind.Relative));
            }
        }
    }
}
