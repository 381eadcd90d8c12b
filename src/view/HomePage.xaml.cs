/*
 * Shows a three-tab home page: an index list, a news list fetched by NewsListServer and the user's
 * stock list fetched by MyStockInfoServer. The constructor wires each server to a callback that
 * stores the result in a shared Config field and then rebuilds the matching panel through the
 * dispatcher. Stock data is either loaded once or refreshed on a worker thread, depending on
 * UserConfig.AUTO_REFRESH. The loaded and unloaded handlers stop and restart that thread through
 * isLive and refreshThread. Changing the pivot tab rebuilds the application bar, and its refresh
 * button reloads whichever list belongs to the current tab.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using LORVILIA.Code.controls.homeCtrl;
using LORVILIA.Code.config;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.entity;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.service;
using LORVILIA.Code.service.info;
using Microsoft.Phone.Shell;
using System.Threading;

namespace LORVILIA.Code.view
{
    public partial class HomePage : PhoneApplicationPage,PageInterface
    {
        /// <summary>
        ///首页数据列表初始化控件 
        ///</summary>
        private Ctrl_HomeListBox m_ListHome;
        /// <summary>
        /// One list control is kept for the page's lifetime; each news callback refills it and puts
        /// the same m_ListBox back into IndexInfo.
        /// </summary>
        Ctrl_ListBox listBox = new Ctrl_ListBox();
        /// <summary>
        /// 我的自选收藏信息控件
        /// </summary>
        Ctrl_HomePristList pristList = new Ctrl_HomePristList();
        /// <summary>
        /// 自选股票服务
        /// </summary>
        MyStockInfoServer myStockInfoServer;
        /// <summary>
        /// 资讯列表服务
        /// </summary>
        NewsListServer newsListServer;
        /// <summary>
        ///页面选择Tabindex 
        ///</summary>
        int pivotIndex;
        /// <summary>
        /// Starts true. Unload sets it false, which makes the refresh loop exit after its current
        /// sleep.
        /// </summary>
        bool isLive = true;
        /// <summary>
        /// 自选刷新线程; only the thread held here keeps refreshing, and unload clears it.
        /// </summary>
        Thread refreshThread;
        public HomePage()
        {
            InitializeComponent();
            // Set here and again on Loaded, so the shared page reference points to this page
            // whenever it is shown.
            Config.PAGEINDEX = this;
            myStockInfoServer = new MyStockInfoServer(BackMyStockData);
            newsListServer = new NewsListServer(BackInfoData);
            // The services must exist before these calls, because LoadIndexInfo and LoadMyStock
            // start requests whose results go back to the callbacks passed above.
            LoadIndexPage();//首页列表
            LoadIndexInfo();//财经咨询
            LoadMyStock();//我的自选
        }

        /// <summary>
        /// 装载首页
        /// </summary>
        public void LoadIndexPage()
        {
            //首页数据列表初始化控件      
            IndexPage.Children.Clear();
            // A new control replaces the old one on each call; clearing the panel first keeps only
            // one list in IndexPage.
            m_ListHome = new Ctrl_HomeListBox();
            IndexPage.Children.Add(m_ListHome.m_ListBoxHome);       
        }

        public void LoadIndexInfo(){
            newsListServer.Run(ConfigStr.TOP_NEWS_LIST_URL);
        }
        public void BackInfoData(InfoListObj infoListObj)
        {
            // The shared list is stored on the calling thread, before the UI update is queued.
            // Panel changes go through the dispatcher so they run on the UI thread.
            Config.INDEX_INFO_LIST = infoListObj.infoList;
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                listBox.SetListBoxData(infoListObj.infoList, 1);
                IndexInfo.Children.Clear();
                IndexInfo.Children.Add(listBox.m_ListBox);
            });
        }

        /// <summary>
        /// 加载我的自选 当设置了自动刷新 则开启线程刷新数据
        /// </summary>
        public void LoadMyStock()
        {
            // With auto refresh, the first load happens inside the thread loop; otherwise a single
            // request is made and nothing repeats.
            if (UserConfig.AUTO_REFRESH > 0)
            {
                refreshThread = new Thread(GetDataThread);
                refreshThread.Start();
            }
            else
            {
                myStockInfoServer.Run();
            }     
        }

        /// <summary>
        /// Any exception from a refresh is swallowed so the timer keeps going. A failing refresh is
        /// therefore retried every period without any report.
        /// </summary>
        public void GetDataThread()
        {
            // Comparing refreshThread with the current thread lets an old loop exit after an
            // unload followed by a reload. Unload sets the field to null, and Loaded stores a new
            // thread in it, so the old loop no longer matches even though isLive is true again.
            while (isLive && refreshThread == Thread.CurrentThread)
            {
                try
                {
                    myStockInfoServer.Run();
                }
                catch
                {

                }
                // Runs on a background thread, so the wait between refreshes is AUTO_REFRESH
                // seconds. For example, a value of 30 sleeps 30000 ms. The loop only stops once
                // isLive turns false or another thread takes over, and it can take up to one full
                // sleep to notice.
                Thread.Sleep(UserConfig.AUTO_REFRESH * 1000);
            }
        }

        /// <summary>
        /// 返回自选信息
        /// </summary>
        /// <param name="stockArray"></param>
        public void BackMyStockData(StockArray stockArray)
        {
            // Stored before the dispatcher call, so Config.MYSTOCKARRAY already holds the new data
            // before the panel is rebuilt.
            Config.MYSTOCKARRAY = stockArray;
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                MyStock.Children.Clear();
                pristList.SetHomePristData(stockArray);//设置首页自选数据
                MyStock.Children.Add(pristList.m_Scroll);
            });
        }

        #region 页面链接接口实现
        /// <summary>
        /// 页面链接接口实现
        /// </summary>
        void PageInterface.StartNetLink()
        {
        }
        void PageInterface.ExitNetLink()
        {
        }
        #endregion

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Cancelling first keeps the page open when the user picks Cancel. On OK, the browse
            // list is saved before the app quits.
            e.Cancel = true;
            if (MessageBox.Show("您将退出此程序？", "警告", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                UserConfig.WriteTopBrowse(Config.TOP_BROWSE_STOCK_LIST);
                App.Quit();
            }
            base.OnBackKeyPress(e);
        }

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Pivot p = sender as Pivot;
            pivotIndex = p.SelectedIndex;
            // Indexes 0 to 2 each rebuild the bar. Any other index leaves the current
            // ApplicationBar unchanged.
            switch (pivotIndex)
            {
                case 0:
                    ShowMenu(0);
                    break;
                case 1:
                    ShowMenu(1);
                    break;
                case 2:
                    ShowMenu(2);
                    break;
            }
        }

        /// <summary>
        /// 初始化首页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            // This resets the flag cleared on unload, and restarts the refresh thread that the
            // unload ended.
            isLive = true;
            // The constructor has already started a thread when auto refresh is on, so the first
            // Loaded finds refreshThread set and starts no second one. Only after an unload has
            // cleared the field does this start a new loop.
            if (refreshThread == null && UserConfig.AUTO_REFRESH > 0)
            {
                LoadMyStock();
            }
        }

        private void ShowMenu(int index)
        {
            Menu menu;
            switch (index)
            {
                case 0:
                    // Tab 0 gets a bar with no added buttons; tabs 1 and 2 add refresh, and tab 2
                    // also adds the edit button.
                    menu = new Menu(false, true);
                    menu.ShowMenu();
                    ApplicationBar = menu.m_applicationBar;
                    break;
                case 1:
                    menu = new Menu(false, true);
                    MenuBarIconButton RefreshStockBtn = new MenuBarIconButton("refresh.png", "刷新");
                    menu.AddMenuButton(RefreshStockBtn, RefreshStockBtn_Click);
                    menu.ShowMenu();
                    ApplicationBar = menu.m_applicationBar;
                    break;
                case 2:
                    menu = new Menu(false, true);                                 
                    MenuBarIconButton EditStockBtn = new MenuBarIconButton("myStockManage.png", "编辑自选");
                    MenuBarIconButton RefrehMyStockBtn = new MenuBarIconButton("refresh.png", "刷新");
                    menu.AddMenuButton(EditStockBtn, EditStockBtn_Click);
                    menu.AddMenuButton(RefrehMyStockBtn, RefreshStockBtn_Click);
                    menu.ShowMenu();
                    ApplicationBar = menu.m_applicationBar;
                    break;
                default:
                    break;
            }
        }

        private void RefreshStockBtn_Click(object sender, EventArgs e)
        {
            // The handler is chosen by the stored tab index, not by the button. On tab 2 it makes
            // one extra stock request, even while the refresh thread is running; on tab 1 it
            // fetches the news again.
            if (pivotIndex == 2)
            {          
                myStockInfoServer.Run();
            }
            else if (pivotIndex == 1) {
                LoadIndexInfo();
            }         
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the flag and the thread reference together ends the loop after its current
            // sleep at the latest. m_ListHome is always set by the constructor, so it is not null
            // here.
            isLive = false;
            refreshThread = null;
            m_ListHome.ClearSelected();
            listBox.ClearSelected();
        }

        public void EditStockBtn_Click(object sender, EventArgs e)
        {
            // The path is relative to the app package root.
            NavigationService.Navigate(new Uri("/Code/view/stock/EditMyStockPage.xaml", UriKind.Relative));
        }
    }
}
