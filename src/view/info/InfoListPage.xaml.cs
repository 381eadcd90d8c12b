/*
 * Shows a news list for the "key" query parameter and pages through it with vertical drags. On
 * load the page builds its menu and asks NewsListServer for the list. The server's callback,
 * BackInfoData, stores the result and rebuilds the list box on the UI dispatcher. Touch handling
 * shares mplStarted, validStartOffset, downOffset and scrollBarList: a move at a scroll end
 * measures the drag and shows a previous-page or next-page hint. When the drag completes with the
 * hint visible, the page requests the address the server gave for that page. StartNetLink and
 * ExitNetLink dim the page and toggle the shared popup while a request runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using LORVILIA.Code.service.info;
using LORVILIA.Code.entity;
using System.Windows.Threading;
using LORVILIA.Code.controls.homeCtrl;
using System.Windows.Controls.Primitives;
using LORVILIA.Code.util;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;
using Microsoft.Phone.Shell;

namespace LORVILIA.Code.view.info
{
    public partial class InfoListPage : PhoneApplicationPage, PageInterface
    {
        /// <summary>
        /// Value of the "key" query parameter; while it stays null, load sends no request.
        /// </summary>
        private String infokey;
        private NewsListServer newsListServer;
        private Ctrl_ListBox listBox;
        public InfoListObj infoListObj;
        /// <summary>
        /// Set when a touch manipulation starts; the first mouse move at a scroll end clears it and
        /// records the drag start point.
        /// </summary>
        private Boolean mplStarted;
        /// <summary>
        /// Vertical drag distance in pixels from validStartOffset. A positive value means the
        /// finger moved down (previous page) and a negative one means it moved up (next page).
        /// </summary>
        private Double downOffset;
        /// <summary>
        /// ScrollViewers found inside the list box; stays null until the first mouse move after a
        /// list box exists.
        /// </summary>
        List<ScrollViewer> scrollBarList;
        private Double validStartOffset;
        public InfoListPage()
        {
            InitializeComponent();
            // Registers this page as the current one, so StartNetLink and ExitNetLink dim this
            // page while a request runs.
            Config.PAGEINDEX = this;
            // Every result from the server, for the first page and for later paging, comes back
            // through BackInfoData.
            newsListServer = new NewsListServer(new NewsListServer.BackFun(BackInfoData));
        }
        /// <summary>
        /// 通信结束初始化数据
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Set again on load because other pages also write Config.PAGEINDEX when they are
            // created or loaded.
            Config.PAGEINDEX = this;
            //添加菜单
            Menu menu = new Menu(true, true);
            menu.ShowMenu();
            this.ApplicationBar = menu.m_applicationBar;
            if (this.NavigationContext.QueryString.ContainsKey("key"))
            {
                infokey = this.NavigationContext.QueryString["key"];
            }
            if (infokey != null)
            {
                // The range parameter is left empty, so this request asks for the first page.
                // Later pages use the addresses in the server's reply.
                String url = ConfigStr.SER_INFOLIST_URL + "Type=1&Key=" + infokey + "&range=";
                newsListServer.Run(url);
            }
        }
        /// <summary>
        /// 开始建立连接供用户选择操作
        /// </summary>
        void PageInterface.StartNetLink()
        {
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }
        /// <summary>
        /// 建立连接完成之后
        /// </summary>
        void PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1;
            Config.popup.IsOpen = false;
        }
        /// <summary>
        /// 返回信息回调
        /// </summary>
        /// <param name="infoListObj"></param>
        public void BackInfoData(InfoListObj infoListObj)
        {
            // Kept for paging: the flags, item numbers and previous and next addresses are read
            // from this object during drags.
            this.infoListObj = infoListObj;
            Config.INDEX_INFO_LIST = infoListObj.infoList;
            // The UI is rebuilt through the dispatcher because this callback may run off the UI
            // thread.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                listBox = new Ctrl_ListBox();
                listBox.SetListBoxData(infoListObj.infoList, 5);
                // Clearing first makes a newly loaded page replace the old list instead of
                // stacking below it.
                InfoListPanel.Children.Clear();
                InfoListPanel.Children.Add(listBox.m_ListBox);
            });

        }

        /// <summary>
        /// 按下滑动页面的手势后
        /// </summary>
        /// <param name="e"></param>
        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            base.OnManipulationStarted(e);
            mplStarted = true;
        }
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            // Nothing happens until OnMouseMove has collected the scroll viewers of a list box.
            if (scrollBarList != null)
            {
                //虚拟滚动条
                foreach (ScrollViewer listBoxScrollBar in scrollBarList)
                {
                    Boolean isTop = false;
                    // The position counts as an end when it is within 1 of the bottom or below 2
                    // from the top. For example, with ScrollableHeight 300, an offset of 299.5 or
                    // 1.5 qualifies and an offset of 150 does not.
                    if (listBoxScrollBar.ScrollableHeight - listBoxScrollBar.VerticalOffset < 1 || listBoxScrollBar.VerticalOffset - 1 < 1)
                    { isTop = true; }

                    // The upText hint must already be showing, so a page loads only after
                    // OnMouseMove has offered it. Hiding the hint afterward stops the same gesture
                    // from loading the page twice.
                    if (downOffset > 20 && isTop != false && infoListObj.preFlag == 1 && listBox.upText.Visibility == Visibility.Visible)
                    {
                        LoadPrePage();
                        listBox.upText.Visibility = Visibility.Collapsed;
                    }
                    else if (downOffset < -20)
                    {
                        if (isTop && infoListObj.nxtFlag == 1 && listBox.downText.Visibility == Visibility.Visible)
                        {
                            LoadNextPage();
                            listBox.downText.Visibility = Visibility.Collapsed;
                        }
                    }
                }

            }
            base.OnManipulationCompleted(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (listBox != null && listBox.m_ListBox != null)
            {
                // Collected again on every move, so the viewers of a rebuilt list box replace the
                // old ones.
                scrollBarList = GetVisualChildCollection<ScrollViewer>(listBox.m_ListBox);
                //虚拟滚动条
                foreach (ScrollViewer listBoxScrollBar in scrollBarList)
                {
                    Boolean isTop = false;
                    if (listBoxScrollBar.ScrollableHeight - listBoxScrollBar.VerticalOffset < 1 || listBoxScrollBar.VerticalOffset - 1 < 1)
                    {
                        isTop = true;
                    }
                    if (isTop)
                    {
                        if (mplStarted)
                        {
                            mplStarted = false;
                            // The start point is the first move that reaches an end after the
                            // manipulation begins, not the touch-down point. Dragging therefore
                            // only counts from the scroll end onward.
                            validStartOffset = e.GetPosition(null).Y;
                        }
                        // Worked example: a start Y of 400 and a current Y of 370 give -30, past
                        // the -20 threshold, so the next-page hint is shown.
                        downOffset = e.GetPosition(null).Y - validStartOffset;
                    }
                    if (isTop)
                    {
                        if (mplStarted)
                        {
                            mplStarted = false;
                            validStartOffset = e.GetPosition(null).Y;
                        }
                        downOffset = e.GetPosition(null).Y - validStartOffset;
                    }
                    if (downOffset < -20)
                    {
                        if (isTop && infoListObj.nxtFlag == 1)
                        {
                            // The hint names the range of items that the next page would load,
                            // taken from nxtFirstNum and nxtLastNum.
                            String loadUIValue = "向上滑动加载" + Convert.ToString(infoListObj.nxtFirstNum) + "至" + Convert.ToString(infoListObj.nxtLastNum) + "条资讯";
                            listBox.downText.Text = loadUIValue;
                            listBox.downText.Visibility = Visibility.Visible;
                        }
                    }
                    if (downOffset > 20)
                    {
                        if (isTop && infoListObj.preFlag == 1)
                        {
                            String loadUIValue = "向下滑动加载" + Convert.ToString(infoListObj.preFirstNum) + "至" + Convert.ToString(infoListObj.preLastNum) + "条资讯";
                            listBox.upText.Text = loadUIValue;
                            listBox.upText.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Walks the visual tree depth-first and returns every element of type T in visit order. It
        /// does not search inside an element that already matched.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }
        /// <summary>
        /// Children are visited in index order. Recursion continues only into children that are not
        /// T, so nested T elements under a matched T are not returned.
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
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
        /// 下一页
        /// </summary>
        public void LoadNextPage()
        {
            if (infoListObj != null)
            {
                // nxtAd is a full request address from the last reply. Its result replaces the
                // list through BackInfoData.
                newsListServer.Run(infoListObj.nxtAd);
            }
        }
        /// <summary>
        /// 上一页
        /// </summary>
        public void LoadPrePage()
        {
            if (infoListObj != null)
            {
                // Same as LoadNextPage, but it uses the previous-page address.
                newsListServer.Run(infoListObj.preAd);

            }
        }
    }
}
