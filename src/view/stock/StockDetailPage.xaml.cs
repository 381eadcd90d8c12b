/*
 * Phone page for one stock, taken from the "id" query key, shown in a Pivot with tabs 0 to 4 for
 * Ctrl_Synthesize, Ctrl_MLinePage, Ctrl_KLinePage, Ctrl_F10Page and Ctrl_NoticePage. InitCtrl
 * creates each tab's control on first use, and RefreshObj asks the current tab's control to
 * reload. The chart sizes come from the Integrate panel on the first load. CreateMenu builds the
 * application bar with an add or remove button chosen by Config.MYSTOCKLIST, and the server reply
 * comes back to EditMyStock. When UserConfig.AUTO_REFRESH is positive, a background thread
 * refreshes the current tab until the page unloads. Pointer moves over the minute or K-line chart
 * go to that chart, and the page ends the manipulation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using LORVILIA.Code.view.ctrl;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;
using System.Windows.Controls.Primitives;
using LORVILIA.Code.service.stock;
using System.Threading;
using LORVILIA.Code.entity;
using LORVILIA.Code.util;

namespace LORVILIA.Code.view.stock
{
    public partial class StockDetailPage : PhoneApplicationPage, PageInterface
    {
        private string stockID; //股票id
        private bool isLive; //是否显示
        private Thread refreshThread; //刷新线程, cleared on unload
        private int indexTab; //当前标签索引

        private Menu menu; //下方菜单
        private MyStockOpServer myStockOpServer; //加入自选股、删除自选股

        /// <summary>
        /// Measured from the Integrate panel on the first load and reused for every chart control.
        /// While it is 0, Pivot_SelectionChanged builds no tab.
        /// </summary>
        private double integrateWidth;
        private double integrateHeight;

        Ctrl_Synthesize ctrl_Synthesize;
        Ctrl_MLinePage ctrl_MLinePage;
        public Ctrl_KLinePage ctrl_KLinePage;
        Ctrl_F10Page ctrl_F10Page;
        Ctrl_NoticePage ctrl_NoticePage;

        /// <summary>
        /// True when the ID contains neither .sz nor .sh. In that case InitPivot drops the F10 and
        /// notice tabs, and the flag is passed to Ctrl_MLinePage.
        /// </summary>
        private bool isTmp = false; //是否在自选股内

        /// <summary>
        /// 构造
        /// </summary>
        public StockDetailPage()
        {
            InitializeComponent();
            // Also assigned on every Loaded, so returning to this page registers it again.
            Config.PAGEINDEX = this;
        }

        /// <summary>
        /// Builds a new Menu on each call and replaces ApplicationBar, so calling it after an add
        /// or remove swaps the add button for the remove button or back. Nothing is built while
        /// stockID is null.
        /// </summary>
        private void CreateMenu() {
            menu = new Menu(true, true);
            if (this.stockID != null) {
                bool isExist = false;
                foreach(string str in Config.MYSTOCKLIST) {
                    if (str.Equals(this.stockID)) {
                        isExist = true;
                        break;
                    }
                }
                if (isExist) {
                    MenuBarIconButton myStockBtn = new MenuBarIconButton("minus.png", "删除自选");
                    menu.AddMenuButton(myStockBtn, OpMyStockBtn_Click);
                } else {
                    MenuBarIconButton myStockBtn = new MenuBarIconButton("add.png", "加入自选");
                    menu.AddMenuButton(myStockBtn, OpMyStockBtn_Click);
                }
                MenuBarIconButton refreshStockBtn = new MenuBarIconButton("refresh.png", "刷新");
                menu.AddMenuButton(refreshStockBtn, RefreshStockBtn_Click);
                MenuBarMenuItem type = new MenuBarMenuItem("自选股");
                menu.AddMenuItem(type, TypeBtn_Click);

                menu.ShowMenu();
                this.ApplicationBar = menu.m_applicationBar;
            }
        }

        /// <summary>
        /// 打开自选股
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TypeBtn_Click(object sender, EventArgs e) {
            // Opens the stock list page with type=0 in its query string.
            this.NavigationService.Navigate(new Uri("/Code/view/stock/StockListPage.xaml?type=0", UriKind.RelativeOrAbsolute));
        }
        
        /// <summary>
        /// 加入、删除自选股
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpMyStockBtn_Click(object sender, EventArgs e) {
            // Sends 2 when the ID is already listed and 1 otherwise; EditMyStock then treats reply
            // code 1 as an add and 2 as a remove.
            bool isExist = false;
            foreach (string str in Config.MYSTOCKLIST) {
                if (str.Equals(this.stockID)) {
                    isExist = true;
                    break;
                }
            }
            myStockOpServer = new MyStockOpServer(EditMyStock);
            if (isExist) {
                myStockOpServer.Run(2, stockID);
            } else {
                myStockOpServer.Run(1, stockID);
            }
        }

        /// <summary>
        /// msg.code must parse as an integer, or int.Parse throws. The ID to change comes from
        /// msg.msg, not this.stockID. List changes, the menu rebuild and the dialogs are all queued
        /// on the UI dispatcher. Code 0 and code -1 only show a message, and other codes are
        /// ignored.
        /// </summary>
        private void EditMyStock(Message msg) {
            int code = int.Parse(msg.code);
            switch (code) { 
                case 1:
                    Deployment.Current.Dispatcher.BeginInvoke(() => {
                        MyStockOp.AddMyStock(msg.msg);
                        this.CreateMenu();
                        MessageBox.Show("添加自选股成功！","提示",MessageBoxButton.OK);
                    });
                    break;
                case 2:
                    Deployment.Current.Dispatcher.BeginInvoke(() => {
                        MyStockOp.RemoveMyStock(msg.msg);
                        this.CreateMenu();
                        MessageBox.Show("删除自选股成功！", "提示", MessageBoxButton.OK);
                    });
                    break;
                case 0:
                    Deployment.Current.Dispatcher.BeginInvoke(() => {
                        MessageBox.Show("自选股已存在！", "提示", MessageBoxButton.OK);
                    });
                    break;
                case -1:
                    Deployment.Current.Dispatcher.BeginInvoke(() => {
                        MessageBox.Show("操作失败，请重试！", "提示", MessageBoxButton.OK);
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshStockBtn_Click(object sender, EventArgs e) {
            // RefreshObj covers tabs 0 to 2 only. Tabs 4 and 3 are handled here, by creating the
            // control if needed and calling Show, so only this button reloads them; the
            // auto-refresh thread does not.
            RefreshObj();
            if (indexTab == 4) {
                if (ctrl_NoticePage == null) {
                    ctrl_NoticePage = new Ctrl_NoticePage(this.stockID);
                    this.Notice.Children.Clear();
                    this.Notice.Children.Add(ctrl_NoticePage);
                }
                ctrl_NoticePage.Show();
            } else if (indexTab == 3) {
                if (ctrl_F10Page == null) {
                    ctrl_F10Page = new Ctrl_F10Page(this.stockID);
                    this.F10material.Children.Clear();
                    this.F10material.Children.Add(ctrl_F10Page);
                }
                ctrl_F10Page.Show();
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            // Sizes are captured only while still 0, so later loads keep the first measurement
            // even if the panel changes.
            if (integrateWidth == 0)
            {
                integrateWidth = Integrate.ActualWidth;
            }
            if (integrateHeight == 0)
            {
                integrateHeight = Integrate.ActualHeight;
            }
            // Without an id key only the size capture happens. Each load with an id records a
            // browse entry, sets isLive, rebuilds the menu and may start a new refresh thread.
            // Assigning refreshThread makes any earlier loop stop at its next check.
            if (this.NavigationContext.QueryString.ContainsKey("id")) {
                this.stockID = this.NavigationContext.QueryString["id"];
                if (stockID != null) {
                    MyStockOp.AddTopBrowseStockList(stockID);
                    this.isLive = true; //设置页面显示
                    CreateMenu();
                    InitPivot();
                    // On the first load indexTab is 0 unless a selection change already stored
                    // another index.
                    InitCtrl(this.indexTab);
                    LoadMyServer();
                } 
            }
        }

        /// <summary>
        /// The suffix test is case-insensitive, so ABC.SZ counts as .sz. Item 4 is removed before
        /// item 3 so that index 3 still points at the intended item. The count check keeps a second
        /// load from removing two more items.
        /// </summary>
        private void  InitPivot()
        {
            string code = stockID.ToLower();
            if (code.IndexOf(".sz") >= 0 || code.IndexOf(".sh") >= 0)
            {
                isTmp = false;
            }
            else
            {
                isTmp = true;
                if (this.ParentPivot.Items.Count > 4)
                {
                    this.ParentPivot.Items.RemoveAt(4);
                    this.ParentPivot.Items.RemoveAt(3);
                }
            }
        }

        /// <summary>
        /// Each tab's control is created once and put into that tab's panel; later calls for the
        /// same index, or for an index outside 0 to 4, do nothing.
        /// </summary>
        private void InitCtrl(int index)
        {
            switch (index)
            {
                case 0:
                    if (this.ctrl_Synthesize == null)
                    {
                        this.ctrl_Synthesize = new Ctrl_Synthesize(stockID, integrateWidth, integrateHeight);
                        this.Integrate.Children.Clear();
                        this.Integrate.Children.Add(ctrl_Synthesize);
                    }
                    break;
                case 1:
                    if (this.ctrl_MLinePage == null)
                    {
                        this.ctrl_MLinePage = new Ctrl_MLinePage(stockID, integrateWidth, integrateHeight, isTmp);
                        this.Mline.Children.Clear();
                        this.Mline.Children.Add(ctrl_MLinePage);
                    }
                    break;
                case 2:
                    if (this.ctrl_KLinePage == null)
                    {
                        this.ctrl_KLinePage = new Ctrl_KLinePage(stockID, integrateWidth, integrateHeight);
                        this.Kline.Children.Clear();
                        this.Kline.Children.Add(ctrl_KLinePage);
                    }
                    break;
                case 3:
                    if (this.ctrl_F10Page == null)
                    {
                        this.ctrl_F10Page = new Ctrl_F10Page(this.stockID);
                        this.F10material.Children.Clear();
                        this.F10material.Children.Add(ctrl_F10Page);
                    }
                    break;
                case 4:
                    if (ctrl_NoticePage == null) {
                        ctrl_NoticePage = new Ctrl_NoticePage(this.stockID);
                        this.Notice.Children.Clear();
                        this.Notice.Children.Add(ctrl_NoticePage);
                    }
                    break;
            }
        }

        /// <summary>
        /// Ends the auto-refresh loop in GetDataThread, which checks these before every pass.
        /// </summary>
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            this.isLive = false;
            this.refreshThread = null;
        }

        /// <summary>
        /// Neither PageInterface member does anything on this page.
        /// </summary>
        void PageInterface.StartNetLink()
        {
            
        }

        void PageInterface.ExitNetLink()
        {
           
        }

        private void  Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { 
            // Selection can change before Loaded has measured the panel. In that case only the
            // index is stored, and Loaded builds that tab later.
            this.indexTab = ((Pivot)sender).SelectedIndex;
            if (this.integrateWidth > 0)
            {
                InitCtrl(this.indexTab);
                RefreshObj();
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private void RefreshObj()
        {
            // Requires InitCtrl to have created the current tab's control first. Indexes other
            // than 0 to 2 do nothing. When called from GetDataThread, this runs on the background
            // thread.
            switch (this.indexTab)
            { 
                case 0:
                    this.ctrl_Synthesize.Show();
                    break;
                case 1:
                    this.ctrl_MLinePage.Show();
                    break;
                case 2:
                    this.ctrl_KLinePage.Show();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 自动刷新请求
        /// </summary>
        private void LoadMyServer()
        {
            // With auto refresh at 0 or below, the current tab is refreshed once and no thread
            // starts.
            if (UserConfig.AUTO_REFRESH <= 0)
            {
                RefreshObj();
                return;
            }
            refreshThread = new Thread(new ThreadStart(GetDataThread));
            refreshThread.Start();
        }

        /// <summary>
        /// Runs until the page unloads. The sleep is in seconds, for example 5 gives a 5000 ms
        /// wait. Any exception from a refresh is swallowed so the loop keeps going.
        /// </summary>
        private void GetDataThread()
        {
            while (isLive && refreshThread == Thread.CurrentThread)
            {
                try
                {
                    RefreshObj();
                }
                catch { }
                // The setting is read on each pass, so a change takes effect after the current
                // sleep; after unload the loop still finishes that sleep before it exits.
                Thread.Sleep(UserConfig.AUTO_REFRESH * 1000);
            }
        }

        /// <summary>
        /// Set by OnMouseMove while the pointer is inside the active chart; OnManipulationDelta
        /// then calls Complete, which ends the current manipulation.
        /// </summary>
        private bool interceptBool = false;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Reset on every move, so moving outside the chart releases the gesture again. The
            // bounds are strict: a point exactly on an edge, such as X equal to 0, is not captured
            // and goes to the base handler.
            interceptBool = false;
            if (this.indexTab == 1)
            {
                if (ctrl_MLinePage.mline != null)
                {
                    Point p = e.GetPosition(ctrl_MLinePage.mline.MlineCanvas);
                    if (p.X > 0 && p.Y > 0 && p.X < ctrl_MLinePage.mline.mline_Width && p.Y < ctrl_MLinePage.mline.mline_Height)
                    {
                        interceptBool = true;
                        ctrl_MLinePage.SetMouseMove(p);
                        return;
                    }
                }
            }
            else if (this.indexTab == 2)
            {
                if (ctrl_KLinePage.kline != null)
                {
                    Point p = e.GetPosition(ctrl_KLinePage.kline.KlineCanvas);
                    if (p.X > 0 && p.Y > 0 && p.X < ctrl_KLinePage.kline.kline_Width && p.Y < ctrl_KLinePage.kline.kline_Height)
                    {
                        interceptBool = true;
                        ctrl_KLinePage.SetMouseMove(p);
                        return;
                    }
                }
            }
            base.OnMouseMove(e);
        }
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (interceptBool)
            {
                e.Complete();
            }
            base.OnManipulationDelta(e);
        }

        /// <summary>
        /// Acts only while the pivot still has more than four items, that is, when InitPivot kept
        /// the notice tab. A new notice control uses the stockID argument, not the page's ID, while
        /// an existing control keeps its stock and only gets the new time and type. Setting
        /// SelectedIndex to 4 switches to the notice tab.
        /// </summary>
        public void AlertNotice(string stockID, string type, string time)
        {
            if (this.ParentPivot.Items.Count > 4)
            {
                if(ctrl_NoticePage==null)
                {
                    ctrl_NoticePage = new Ctrl_NoticePage(stockID);
                    ctrl_NoticePage.SetTimeAndKType(time, type);
                }else
                {
                    ctrl_NoticePage.SetTimeAndKType(time, type);
                }
                this.Notice.Children.Clear();
                this.Notice.Children.Add(ctrl_NoticePage);
                this.ParentPivot.SelectedIndex = 4;
            }
        }
    }
}
