/*
 * Lists news for configurable columns, one pivot item per entry in Config.INFO_COLUMN.newsColumn.
 * Selecting a column shows its list from the static columnNewsList cache, or else asks
 * NewsListServer for 40 items. BackInfoListData stores the reply in the cache, and SetDataToList
 * renders it into the selected pivot item through the dispatcher. Dragging the list at its top or
 * bottom edge shows a hint in OnMouseMove. OnManipulationCompleted then loads the previous or next
 * page once the drag passes 20 pixels. The menu bar bookmarks the current column or refreshes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using LORVILIA.Code.service.info;
using LORVILIA.Code.util;
using LORVILIA.Code.controls.homeCtrl;
using LORVILIA.Code.controls.menu;

namespace LORVILIA.Code.view.info
{
    public partial class InfoCentrePage : PhoneApplicationPage,PageInterface
    {
        NewsListServer newsListServer;
        /// <summary>
        /// The list currently shown; its paging flags, numbers and addresses drive the drag logic.
        /// </summary>
        public Code.entity.InfoListObj infoListObj = null;
        Ctrl_ListBox listBox;
        Grid itemGrid;
        /// <summary>
        /// The pivot item that SetDataToList fills; it is set on each column change.
        /// </summary>
        PivotItem indexPivotItem;
        Code.controls.menu.Menu menu;


        int index = 0;//当前选择栏目的索引

       //回弹控制
        double downOffset;
        /// <summary>
        /// Y position where the current edge drag was first seen; downOffset is measured from it.
        /// </summary>
        double validStartOffset;
        /// <summary>
        /// Set when a manipulation starts so that the next edge move takes a new baseline.
        /// </summary>
        bool mplStarted = false;
        List<ScrollViewer> scrollBarList;

        //临时数据
        private static InfoListObj[] columnNewsList;
        
        public InfoCentrePage()
        {
            InitializeComponent();
            Config.PAGEINDEX = this;

            newsListServer = new NewsListServer(BackInfoListData);

            if (Config.INFO_COLUMN == null)
            {
                Config.INFO_COLUMN = new InfoColumn();
            }
            for (int i = 0; i < Config.INFO_COLUMN.newsColumn.Count; i++)
            {
                PivotItem pivotItem = new PivotItem();
                pivotItem.Header = Config.INFO_COLUMN.newsColumn[i].name;
                this.newsPivot.Items.Add(pivotItem);
            }
            // Sized only once, from the column count at that time.
            if (columnNewsList == null)
            {
                columnNewsList = new InfoListObj[Config.INFO_COLUMN.newsColumn.Count];
            }
            AddMenu();
        }
        public void AddMenu()
        {
            menu = new Code.controls.menu.Menu(true, true);
            menu.AddMenuButton(new MenuBarIconButton("collection.png", "栏目收藏"), ConnetBtn_Click);
            menu.AddMenuButton(new MenuBarIconButton("refresh.png", "刷新"), RefreshStockBtn_Click);
            menu.ShowMenu();
            this.ApplicationBar = menu.m_applicationBar;
        }
        //刷新
        void RefreshStockBtn_Click(object sender, EventArgs e)
        {
            // Refresh bypasses the cache, and the reply overwrites the current column's slot.
            newsListServer.Run(index, 40);
        }
        /// <summary>
        /// 收藏栏目
        /// </summary>
        /// <param name="sender">按钮</param>
        /// <param name="e">事物</param>
        public void ConnetBtn_Click(object sender, EventArgs e)
        {
            String title = Config.INFO_COLUMN.newsColumn[index].name;
            // For example, the bookmark for column 2 is
            // "<name>#/Code/view/info/InfoCentrePage.xaml?type=2", and PhoneApplicationPage_Loaded
            // reads that type back to reopen the column.
            String ad = "/Code/view/info/InfoCentrePage.xaml?type="+index;
            String tip = "";
            // A false result shows the already-exists message.
            if (MyInfoOp.AddColumn(title + "#" + ad))
            {
                tip = "收藏成功！";
            }
            else 
            {
                tip = "栏目已存在，请确认！";
            }
            MessageBox.Show(tip, "提示", MessageBoxButton.OK);
        }

        public void BackInfoListData(InfoListObj infoListObj)
        {
           this.infoListObj = infoListObj;
           Config.INDEX_INFO_LIST = infoListObj.infoList;
           // Stored under whichever column is current when the reply arrives.
           columnNewsList[index] = infoListObj;
           SetDataToList();

        }

        private void SetDataToList()
        {
            // The UI work runs through the dispatcher; indexPivotItem must already be set by
            // Pivot_SelectionChanged.
            this.Dispatcher.BeginInvoke(() =>
            {
                listBox = new Ctrl_ListBox();
                listBox.SetListBoxData(infoListObj,0);
                // The previous grid is emptied so the old list box is detached before a new one
                // replaces it.
                if (itemGrid != null)
                {
                    this.itemGrid.Children.Clear();
                    itemGrid = null;
                }
                itemGrid = new Grid();
                itemGrid.Children.Add(listBox.m_ListBox);            
                this.indexPivotItem.Content = itemGrid;
            });
        }

        void PageInterface.StartNetLink()
        {
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }

        void PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1.0;
            Config.popup.IsOpen = false;
        }

        private void LoadIndexNews(int type)
        {
            // A cached column renders at once with no request; only an empty slot triggers a
            // fetch.
            if (columnNewsList[type] == null)
            {
                newsListServer.Run(type, 40);
            }
            else
            {
                infoListObj = columnNewsList[type];
                Config.INDEX_INFO_LIST = infoListObj.infoList;
                SetDataToList();
            }

        }
        /// <summary>
        /// 选中栏目
        /// </summary>
        /// <param name="sender">原类</param>
        /// <param name="e">事物</param>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            index = newsPivot.SelectedIndex;
            indexPivotItem = (PivotItem)newsPivot.SelectedItem;
            LoadIndexNews(index);
            if (scrollBarList != null)
            {
                // Viewers found during the last drag are scrolled back to the left edge.
                foreach (ScrollViewer sv in scrollBarList)
                {
                    sv.ScrollToHorizontalOffset(0);
                }
            }
            if (listBox != null)
            {
                listBox.ClearSelected();
            }
        }


        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;

            if (this.NavigationContext.QueryString.ContainsKey("type"))
            {
                // Out-of-range indexes are handled below; a non-numeric value makes int.Parse
                // throw.
                index = int.Parse(this.NavigationContext.QueryString["type"]);
                // A column that no longer exists opens the first one.
                if (index > Config.INFO_COLUMN.newsColumn.Count - 1 || index < 0)
                {
                    index = 0;
                }
                // Changing SelectedIndex raises Pivot_SelectionChanged, which loads that column.
                newsPivot.SelectedIndex = index;
            }

            if (listBox != null)
            {
                listBox.ClearSelected();
            }
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            base.OnManipulationStarted(e);
            mplStarted = true;

        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        { 
            Util.D(Convert.ToString(downOffset));
            if (scrollBarList != null)
            {
                bool atBotton;
                foreach (ScrollViewer sv in scrollBarList)
                {
                    atBotton = false;
                    // Counts as at an edge within 1 pixel of the bottom or with VerticalOffset
                    // below 2; with ScrollableHeight 500, offsets of 499.5 and 1.5 both qualify,
                    // while 250 does not.
                    if (sv.ScrollableHeight - sv.VerticalOffset < 1 || sv.VerticalOffset - 1 < 1)
                    {
                        atBotton = true;
                    }
                    // A drag of more than 20 pixels down loads the previous page only if
                    // OnMouseMove has already shown its hint; hiding the hint stops a repeat load.
                    if ( downOffset > 20 && atBotton != false && infoListObj.preFlag == 1)
                    {
                        if (listBox.upText.Visibility == System.Windows.Visibility.Visible)
                        {
                            LoadPrePage();
                            listBox.upText.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else if (downOffset < -20)
                    {

                        // When the drag went more than 20 pixels up, the next page loads the same
                        // way, again only at an edge and with its hint visible.
                        if (atBotton && infoListObj.nxtFlag == 1)
                        {
                            if (listBox.downText.Visibility == System.Windows.Visibility.Visible)
                            {
                                LoadNextPage();
                                listBox.downText.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            
            base.OnManipulationCompleted(e);

        }

        /// <summary>
        /// Without a list box there is nothing to measure, so the event only goes to the base
        /// class.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (listBox == null)
            {
                base.OnMouseMove(e);
                return;
            }
            // The viewers are looked up again on every move because the list box is replaced
            // whenever a column loads.
            scrollBarList = GetVisualChildCollection<ScrollViewer>(listBox.m_ListBox);
            bool atBotton;
            foreach (ScrollViewer sv in scrollBarList)
            {
                atBotton = false;
                if (sv.ScrollableHeight - sv.VerticalOffset < 1 || sv.VerticalOffset - 1 < 1)
                {
                    atBotton = true;
                }
                if (atBotton)
                {
                    // The first edge move after a manipulation starts becomes the baseline; a
                    // baseline of 300 and a current Y of 270 give a downOffset of -30.
                    if (mplStarted)
                    {
                        mplStarted = false;

                        validStartOffset = e.GetPosition(null).Y;

                    }

                    downOffset = e.GetPosition(null).Y - validStartOffset;
                }
                if (atBotton)
                {
                    if (mplStarted)
                    {
                        mplStarted = false;

                        validStartOffset = e.GetPosition(null).Y;

                    }

                    downOffset = e.GetPosition(null).Y - validStartOffset;
                }
                Util.D(Convert.ToString(downOffset));
                // A value of -30 passes -20, so if a next page exists the hint shows its item
                // range, and OnManipulationCompleted then loads it.
                if (downOffset < -20)
                {
                    if (atBotton && infoListObj.nxtFlag == 1)
                    {
                        String str = "向上滑动加载" + Convert.ToString(infoListObj.nxtFirstNum) + "至" + Convert.ToString(infoListObj.nxtLastNum) + "条资讯";

                        listBox.downText.Text = str;
                        listBox.downText.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                if (downOffset > 20)
                {
                    if (atBotton && infoListObj.preFlag == 1)
                    {
                        String str = "向下滑动加载" + Convert.ToString(infoListObj.preFirstNum) + "至" + Convert.ToString(infoListObj.preLastNum) + "条资讯";
                        listBox.upText.Text = str;
                        listBox.upText.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            base.OnMouseMove(e);

        }
        /// <summary> 
        /// 获得指定父容器的所有指定类型子对象
        /// </summary> 
        /// <typeparam name="T">指定类型</typeparam> 
        /// <param name="parent">父容器</param> 
        /// <returns></returns> 
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            // Returns every matching element found by a depth-first walk, in visual-tree order.
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A matching element's own children are not searched, so viewers nested inside it
                // are not collected.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        /// <summary>
        /// Requests the address given for the next page; the reply goes through BackInfoListData
        /// and replaces the current column's cache slot.
        /// </summary>
        public void LoadNextPage()
        {
            if (infoListObj != null)
            {
                Util.D("读取下一页数据");
                newsListServer.Run(infoListObj.nxtAd);
            }
            
        }
        /// <summary>
        /// The previous page works the same way, using preAd.
        /// </summary>
        public void LoadPrePage()
        {
            if (infoListObj != null)
            {
                Util.D("读取上一页数据");
                newsListServer.Run(infoListObj.preAd);
            }

        }
    }
}
