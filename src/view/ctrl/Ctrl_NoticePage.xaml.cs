/*
 * Shows the announcement list for one stock. The constructor builds the default list URL from the
 * stock id. SetTimeAndKType may swap it for a URL filtered by time or by K-line type, and Loaded
 * requests whatever URL is then set, while Show always resets to the default list. F10ListServer
 * returns the result to BackInfoListData, which stores the items in Config.INDEX_INFO_LIST and
 * rebuilds the list on the UI thread.
 */
using System;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using LORVILIA.Code.service.info;
using LORVILIA.Code.controls.homeCtrl;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_NoticePage : UserControl
    {
        private String url = ConfigStr.STOCK_NOTICE_LIST_URL;//公告
        string stockID;
        private F10ListServer noticeListServer;
        private LORVILIA.Code.controls.homeCtrl.Ctrl_ListBox listBox = null;
        public Ctrl_NoticePage(String stockID)
        {
            InitializeComponent();
            this.stockID = stockID;
            url += stockID;//股票ID
            noticeListServer = new F10ListServer(BackInfoListData);
      
        }
        //设置时间、K线类型，如不设置传null
        public void SetTimeAndKType(string startTime,string kType)
        {
            // A null or empty startTime leaves the URL unchanged. kType counts only when a start
            // time is given.
            if (startTime != null && !startTime.Equals(""))
            {
                if (kType != null && !kType.Equals(""))
                {
                    url = ConfigStr.STOCK_NOTICE_K_LIST_URL + stockID + "&time=" + startTime + "&Ktype=" + kType;
                    return;
                }

                url = ConfigStr.STOCK_NOTICE_TIME_LIST_URL + stockID + "&time=" + startTime;
            }
        }
        public void Show()
        {
            url = ConfigStr.STOCK_NOTICE_LIST_URL;
            url += stockID;//股票ID
            noticeListServer.RunNotic(url);
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            noticeListServer.RunNotic(url);
        }
        public void BackInfoListData(InfoListObj infoListObj)
        {
            Config.INDEX_INFO_LIST = infoListObj.infoList;
            // The controls are created and swapped inside BeginInvoke so they are built on the UI
            // thread, whatever thread delivers the callback.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                listBox = new LORVILIA.Code.controls.homeCtrl.Ctrl_ListBox();
                listBox.SetListBoxData(infoListObj, 6);
                LayoutRoot.Children.Clear();
                LayoutRoot.Children.Add(listBox.m_ListBox);
            });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (listBox != null)
            {
                listBox.ClearSelected();
            }
        }
    }
}
