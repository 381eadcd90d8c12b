/*
 * Shows a ranked stock list for one of ten market types, chosen by the "type" query parameter as
 * an index into typeName and typeValue. On load the page requests the list through
 * SortStockListServer. When UserConfig.AUTO_REFRESH is above zero, a background thread repeats the
 * request every AUTO_REFRESH seconds while the page is live; otherwise it runs once.
 * BackMyStockData keeps the returned SortStockArray and redraws the Ctrl_StockListEX grid on the
 * UI dispatcher. A tap on a column comes back through SortNameFlag and changes the sort. Menu
 * buttons page with server-given addresses, and choosing a market type navigates to this page
 * again with the new index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.entity;
using System.Windows.Threading;
using LORVILIA.Code.controls.manageCtrl;
using LORVILIA.Code.util;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;
using Microsoft.Phone.Shell;
using System.Threading;

namespace LORVILIA.Code.view.market
{
    public partial class MarketPage : PhoneApplicationPage, PageInterface
    {
        //沪A沪B深A深B港股主板创业板创业板
        private String[] typeName = { "上证A股", "上证B股", "深证A股", "深证B股", "港股主板", "港股创业板", "深证创业板", "上证AH股", "深证AH股", "港股AH股", };
        /// <summary>
        /// Parallel to typeName: position i pairs the displayed name with the code sent to the
        /// server. For example, index 4 sends 7.
        /// </summary>
        private int[] typeValue = { 1, 2, 3, 4, 7, 9, 10, 11, 12, 13 };
        private int sort = 1;
        /// <summary>
        /// Number of rows requested per page; it also appears in the offset calculation in
        /// SortNameFlag.
        /// </summary>
        private int pageNum = 40;
        private Ctrl_StockListEX m_StockListEx = new Ctrl_StockListEX();
        /// <summary>
        /// Parallel to sortNameValueList: a column key of 3, 2 or 4 selects sort value 1, 7 or 8.
        /// </summary>
        private int[] sortNameList = { 3, 2, 4 };
        private int[] sortNameValueList = { 1, 7, 8 };
        /// <summary>
        /// Set on load and cleared on unload; the refresh loop runs only while this is true.
        /// </summary>
        private bool isLive = false;
        /// <summary>
        /// The refresh thread; only the thread held here keeps polling, and unload clears it.
        /// </summary>
        private Thread refreshThread;
        /// <summary>
        /// Position in typeName and typeValue read by every request, including the ones from the
        /// refresh thread.
        /// </summary>
        private int index;
        private SortStockListServer sortStockListServer;
        //模块查询标记 0 默认；1查询改变的行情
        private int flag = 0;
        //模块查询一次查询的个数
        private int pg = 0;
        //上下页查询标志
        private SortStockArray sortStockArray;
        public MarketPage()
        {
            InitializeComponent();
            // The menu is built once here, not on load, so it does not depend on the selected
            // market type.
            Config.PAGEINDEX = this;
            AddMenu();
        }
        public void LoadMyServer(int index)
        {

            // A new server object is created on each load, and every reply goes to
            // BackMyStockData.
            sortStockListServer = new SortStockListServer(new SortStockListServer.BackFun(BackMyStockData));
            // When auto-refresh is on, a background thread polls instead of running one request;
            // it stops once unload clears isLive and refreshThread.
            if (UserConfig.AUTO_REFRESH > 0)
            {
                refreshThread = new Thread(new ThreadStart(GetDataThread));
                refreshThread.Start();
                return;
            }
            
            // Single request, used when auto-refresh is off.
            sortStockListServer.Run(typeValue[index], sort, flag, pg, pageNum);
        }
        public void GetDataThread()
        {
            // Checking refreshThread ends a loop whose thread has been replaced or cleared. The
            // check happens after that thread's current sleep.
            while (isLive && refreshThread == Thread.CurrentThread)
            {
                try
                {
                    // Exceptions are swallowed so that one failed request does not stop polling.
                    sortStockListServer.Run(typeValue[index], sort, flag, pg, pageNum);
                }
                catch
                {
                }
                // AUTO_REFRESH is in seconds; for example, 5 sleeps 5000 ms between requests.
                Thread.Sleep(UserConfig.AUTO_REFRESH * 1000);
            }
        }
        /// <summary>
        /// 获取股票列表回调函数，执行界面展现
        /// </summary>
        ///批量股票行情
        public void BackMyStockData(SortStockArray sortStockArray)
        {
            // Stored even when null. Paging and sorting read it later, and PreNextPage does
            // nothing while it is null.
            this.sortStockArray = sortStockArray;
            if (sortStockArray != null && sortStockArray.titleList != null)
            {
                Dispatcher dispatcher = Deployment.Current.Dispatcher;
                dispatcher.BeginInvoke(delegate()
                        {
                            // The sort callback and columns are set again on every reply before
                            // the grid is refilled.
                            m_StockListEx.SetBackFun(new Ctrl_StockListEX.BackFun(SortNameFlag));
                            m_StockListEx.SetSortColumn(sortNameList);
                            m_StockListEx.SetStockListData(sortStockArray, typeName[index]);
                            this.ContentPanel.Children.Clear();
                            this.ContentPanel.Children.Add(m_StockListEx.m_PristGrid);
                        });
            }
        }
        public void SortNameFlag(Message msg)
        {
            if (msg != null)
            {
                // The code must be numeric, or parsing throws. A key not found in sortNameList
                // leaves the sort unchanged.
                int key = int.Parse(msg.code);
                for (int i = 0; i < sortNameList.Length; i++)
                {
                    if (sortNameList[i] == key)
                    {
                        sort = sortNameValueList[i];
                        break;
                    }
                }
                this.flag = msg.parent;

                // Recomputes the zero-based offset of the page on screen. For example, with
                // nxtFirstNum 41 and pageNum 40, pg becomes 0; with 81, it becomes 40.
                pg = sortStockArray.nxtFirstNum - pageNum - 1;
                sortStockListServer.Run(typeValue[index], sort, this.flag, pg, pageNum);
            }
        }
        public void PreNextPage(bool flag)
        {
            if (sortStockArray == null || sortStockListServer == null)
            {
                return;
            }
            if (flag)
            {
                if (sortStockArray.nxtFlag == 1)
                {
                    // Records the zero-based offset of the page being loaded, so later sort or
                    // refresh requests stay on it. For example, nxtFirstNum 41 gives 40.
                    pg = sortStockArray.nxtFirstNum - 1;
                    // Paging uses the address from the last reply instead of the type, sort and
                    // offset parameters.
                    sortStockListServer.Run(sortStockArray.nxtAd);
                }
            }
            else
            {
                if (sortStockArray.preFlag == 1)
                {
                    pg = sortStockArray.preFirstNum - 1;
                    sortStockListServer.Run(sortStockArray.preAd);
                }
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
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            // Set before the first request so the refresh thread's loop condition holds.
            isLive = true;
            string ind = "0";
            if (this.NavigationContext.QueryString.ContainsKey("type"))
            {
                ind = this.NavigationContext.QueryString["type"];
                // The value must parse as an int, and it is used as an index into typeValue and
                // typeName.
                index = int.Parse(ind);
            }
            else
            {
                index = 0;
            }
            ShowTypePage();
        }
        /// <summary>
        /// 退出时间
        /// </summary>
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both fields are cleared so the refresh thread exits at its next loop check.
            isLive = false;
            refreshThread = null;
        }
        /// <summary>
        /// 展示市场类型查询界面
        /// </summary>
        private void ShowTypePage()
        {
            LoadMyServer(index);

        }
        /// <summary>
        /// 添加菜单
        /// </summary>
        private void AddMenu()
        {
            Menu menu = new Menu(true, true);
            menu.AddMenuButton(new MenuBarIconButton("pageUp.png", "上一页"), new Menu.Menu_Click(PageUpBtn_Click));
            menu.AddMenuButton(new MenuBarIconButton("pageDown.png", "下一页"), new Menu.Menu_Click(PageDownBtn_Click));
            foreach (var menuItem in typeName)
            {
                menu.AddMenuItem(new MenuBarMenuItem(menuItem), new Menu.Menu_Click(TypeBtn_Click));
            }
            menu.ShowMenu();
            this.ApplicationBar = menu.m_applicationBar;
        }
        /// <summary>
        /// 刷新列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RefreshBtn_Click(object sender, EventArgs e)
        {
            // The server is created if no load has happened yet; the request uses the current
            // type, sort, flag and offset.
            if (sortStockListServer == null)
                sortStockListServer = new SortStockListServer(new SortStockListServer.BackFun(BackMyStockData));
            sortStockListServer.Run(typeValue[index], sort, flag, pg, pageNum);
        }
        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PageUpBtn_Click(object sender, EventArgs e)
        {
            PreNextPage(false);
        }
        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PageDownBtn_Click(object sender, EventArgs e)
        {
            PreNextPage(true);
        }
        /// <summary>
        /// 证券类型按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TypeBtn_Click(object sender, EventArgs e)
        {
            ApplicationBarMenuItem menu_item = (ApplicationBarMenuItem)sender;
            Util.D(menu_item.Text);
            int typeIndex = 0;
            // Finds the chosen market type by its menu text. If no text matches, type 0 is used.
            for (int i = 0; i < typeName.Length; i++)
            {
                if (menu_item.Text.Equals(typeName[i]))
                {
                    typeIndex = i;
                    break;
                }
            }
            // Navigates to a new instance of this page, whose load reads the type and starts a
            // fresh request.
            this.NavigationService.Navigate(new Uri("/Code/view/market/MarketPage.xaml?type=" + typeIndex, UriKind.Relative));
        }

        #region 重载父类函数
        //当触摸面板开始时

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            double y = e.ManipulationOrigin.Y;
            double x = e.ManipulationOrigin.X;
            base.OnManipulationStarted(e);
            // The touch origin is passed to the stock list, which receives it before any tap on a
            // column is handled.
            m_StockListEx.setClickPoint(x, y);
        }

        #endregion

    }
}
