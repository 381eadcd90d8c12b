/*
 * Shows a stock's F10 title list and opens the chosen entry's text page. The constructor wires
 * F10ListServer's callback to SetF10Data and requests data at once for the given stock ID.
 * SetF10Data keeps the result, shares its list through Config and rebinds the ListBox on the UI
 * thread. Selecting an item highlights it, records its index in Config and navigates to
 * InfoTextPage with that entry's url.
 */
using System;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using LORVILIA.Code.entity;
using LORVILIA.Code.service.info;
using LORVILIA.Code.config;
using LORVILIA.Code.util;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_F10Page : UserControl
    {
        public ObservableCollection<Model> m_ReviewList;
        private InfoListObj F10DataTitleObj;
        private F10ListServer f10ListServer;
        private string stockID;
        private int m_Index = -1;
        public Ctrl_F10Page(string strID)
        {
            InitializeComponent();
            f10ListServer = new F10ListServer(new F10ListServer.BackFun(this.SetF10Data));
            this.stockID = strID;
            // With a null strID no request is made and the list stays empty.
            this.Show();
        }

        public void SetF10Data(InfoListObj infoList)
        {
            F10DataTitleObj = infoList;
            Config.INDEX_INFO_LIST = infoList.infoList;
            // The ListBox and its DataContext may only be touched on the UI thread, so the
            // rebinding is queued to the dispatcher.
            this.Dispatcher.BeginInvoke(delegate()
            {
                Models models = new Models();
                models.F10DataTitle(infoList);
                m_ReviewList = models.GetReviewList();
                this.F10DataList.DataContext = this.m_ReviewList;
            });
        }
        public void Show()
        {
            if (stockID != null)
            {
                f10ListServer.RunF10(stockID);
            }
        }
        private void F10DataList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //listbox选中颜色
            if (this.F10DataList.SelectedItem != null)
            {
                // Clears the highlight of the previous pick; the container can be null if that
                // item was virtualised away, and then there is nothing to clear.
                if (this.m_Index != -1)
                {
                    ListBoxItem lastItem = this.F10DataList.ItemContainerGenerator.ContainerFromIndex(m_Index) as ListBoxItem;
                    if (lastItem != null)
                    {
                        lastItem.Background = null;
                    }
                }
                (this.F10DataList.ItemContainerGenerator.ContainerFromItem(this.F10DataList.SelectedItem) as ListBoxItem).Background = new SolidColorBrush(Colors.Purple);
                // Remembered so the next selection can clear this item's highlight.
                m_Index = this.F10DataList.SelectedIndex;
                Config.INDEX_INFO_SELECTED = m_Index;
                System.Collections.Generic.List<Infomation> infoList = this.F10DataTitleObj.infoList;
                PhoneApplicationFrame rootFrame = (Application.Current as App).RootFrame;
                // The ListBox index is used directly as the index into F10DataTitleObj.infoList,
                // so the displayed models must keep the same order as that list.
                rootFrame.Navigate(new System.Uri("/Code/view/info/InfoTextPage.xaml?ad=" + Util.AdToURL(infoList[m_Index].url), System.UriKind.Relative));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the selection lets the same item be picked again after coming back, since
            // reselecting an already selected item raises no SelectionChanged. The handler ignores
            // the null SelectedItem this produces.
            this.F10DataList.SelectedIndex = -1;
        }
    }
}
