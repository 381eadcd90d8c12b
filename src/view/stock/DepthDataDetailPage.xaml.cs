/*
 * Shows the stock lists for the items of one column held in Config.DEP_INFO_LIST. The entry marked
 * "#" supplies the page title, and each other entry becomes a pivot tab. Selecting a tab stores
 * its position and PivotItem, takes the URL from DEP_INFO_LIST[index+1].msg and asks
 * MyStockInfoServer for it. The callback fills the shared Ctrl_StockList and puts its grid into
 * the selected tab on the dispatcher thread. Tab i maps to list entry i+1, so the list must start
 * with exactly one "#" entry. When AUTO_REFRESH is above zero, a background thread reloads the
 * current URL every AUTO_REFRESH seconds until the page unloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Automation.Peers;
using System.IO.IsolatedStorage;
using LORVILIA.Code.service.stock;
using System.Threading;
using LORVILIA.Code.controls.manageCtrl;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;

namespace LORVILIA.Code.view.stock
{
    public partial class DepthDataDetailPage : PhoneApplicationPage, LORVILIA.Code.view.PageInterface
    {
        private Ctrl_StockList m_StockList = new Ctrl_StockList();
        private MyStockInfoServer myStockInfoServer;

        /// <summary>
        /// Written on the UI thread and read by GetDataThread to decide whether to keep looping.
        /// </summary>
        private bool isLive;                                                //页面开关标记
        private Thread refreshThread;                                       //刷新线程, cleared on unload

        private Grid itemGrid;
        private String type = "";                                           //数据类型
        private PivotItem indexPivotItem;
        /// <summary>
        /// Position of the selected tab; it is 0 until SelectionChanged first fires.
        /// </summary>
        private int index;

        public DepthDataDetailPage()
        {
            InitializeComponent();

            Config.PAGEINDEX = this;

            //自选股服务
            myStockInfoServer = new MyStockInfoServer(BackMyStockData);

            //底部菜单栏
            Menu menu = new Menu(true, true);
            menu.AddMenuButton(new MenuBarIconButton("refresh.png", "刷新"), RefreshStockBtn_Click);
            menu.ShowMenu();

            this.ApplicationBar = menu.m_applicationBar;
           
            //默认显示布局
            for(int i = 0; i<Config.DEP_INFO_LIST.Count; i++)
            {
                // Group entries make no tab; if there were several, the title would come from the
                // last one.
                if ("#".Equals(Config.DEP_INFO_LIST[i].msg))
                {
                    depthName.Text = Config.DEP_INFO_LIST[i].code;
                    continue;
                }
                PivotItem pItem = new PivotItem();
                TextBlock tb = new TextBlock();
                tb.Foreground = new SolidColorBrush(Colors.White);
                tb.Text = Config.DEP_INFO_LIST[i].code;
                tb.FontSize = 40;
                pItem.Header = tb;
                depthPivot.Items.Add(pItem);
            }
        }
        /// <summary>
        /// 刷新函数
        /// </summary>
        private void RefreshStockBtn_Click(object sender, EventArgs e)
        {
            // Reloads the current URL at once, apart from the timer.
            LoadMyServer(type);
        }

        /// <summary>
        /// 启动网络通讯，页面Load，request请求发出，response接收返回之间
        /// </summary>
        void LORVILIA.Code.view.PageInterface.StartNetLink()
        {
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }
        /// <summary>
        /// 结束网络通讯
        /// </summary>
        void LORVILIA.Code.view.PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1;
            Config.popup.IsOpen = false;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            //启动信号

            type = Config.DEP_INFO_LIST[index+1].msg;
            // Set before the thread starts, so GetDataThread's loop condition holds on its first
            // check.
            isLive = true;
            // As on the other list pages, the refresh thread does the first load when auto
            // refresh is on.
            if (UserConfig.AUTO_REFRESH > 0)
            {
                refreshThread = new Thread(GetDataThread);
                refreshThread.Start();
            }
            else
            {
                LoadMyServer(type);
            }
        }

        public void LoadMyServer(string type)
        {
            myStockInfoServer.Run(type);
        }

        public void GetDataThread()
        {
            // The loop also ends when refreshThread no longer refers to this thread. Unload sets
            // it to null and a later Loaded replaces it, so an older thread still sleeping exits
            // at its next check instead of running beside the new one.
            while (isLive && refreshThread == Thread.CurrentThread)
            {
                try
                {
                    myStockInfoServer.Run(type);
                }
                catch { }
                // The sleep follows each request, so a changed AUTO_REFRESH takes effect from the
                // next wait, and after unload the thread can still wake once before it exits.
                Thread.Sleep(UserConfig.AUTO_REFRESH * 1000);
            }
        }

        public void BackMyStockData(StockArray stockArray)
        {
            // A StockArray whose titleList is null is dropped without touching the tab.
            if(stockArray.titleList==null)
            {
                return;
            }

            // The callback is not guaranteed to arrive on the UI thread, so all UI work is queued
            // onto the dispatcher.
            Deployment.Current.Dispatcher.BeginInvoke
                    (
                        delegate()
                        {
                            m_StockList.SetStockListData(stockArray);

                            if (itemGrid != null)
                            {
                                // m_PristGrid is shared across reloads; clearing the old grid
                                // detaches it from its previous parent so it can be added to the
                                // new grid, because an element can have only one parent.
                                itemGrid.Children.Clear();
                                itemGrid = null;
                            }
                            itemGrid = new Grid();
                            itemGrid.Children.Add(m_StockList.m_PristGrid);
                            // indexPivotItem is the tab most recently selected, as set in
                            // Pivot_SelectionChanged.
                            indexPivotItem.Content = itemGrid;
                        }
                    );
        }

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For example, the second tab has index 1 and loads DEP_INFO_LIST[2].msg.
            index = ((Pivot)sender).SelectedIndex;
            indexPivotItem = (PivotItem)((Pivot)sender).SelectedItem;
            
            type = Config.DEP_INFO_LIST[index+1].msg;
            LoadMyServer(type);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            isLive = false;
            // Clearing the reference as well as the flag makes a thread sleeping now exit, even if
            // a later Loaded sets isLive true again before it wakes.
            refreshThread = null;
        }
    }
}
