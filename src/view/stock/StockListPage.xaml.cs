/*
 * Shows one of five stock lists, chosen by the type query parameter: 0 self-selected, 1 index
 * trend, 2 global markets, 3 Hong Kong quotes, 4 recently browsed. Loading reads the type, sets
 * the title and application bar, and starts MyStockInfoServer. With AUTO_REFRESH above zero, a
 * background thread refetches on a timer; otherwise one fetch is made. Each result arrives in
 * BackMyStockData, which swaps the grid on the UI thread and, for type 0, stores the array in
 * Config. The page registers itself as Config.PAGEINDEX so the network-link hooks can dim it while
 * the shared popup is open.
 */
#pragma warning disable 1591

namespace LORVILIA.Code.view.stock
{
	/// <summary>
	/// Description for StockListPage.
	/// </summary>
	public partial class StockListPage : Microsoft.Phone.Controls.PhoneApplicationPage, LORVILIA.Code.view.PageInterface
	{
		/// <summary>
		/// Created anew by each LoadMyServer. RefreshBtn_Click creates one only if it is still
		/// null.
		/// </summary>
		private LORVILIA.Code.service.stock.MyStockInfoServer myStockInfoServer;
		//自选股列表界面
		private string[] pageTitleName = new string[] { "自 选 股", "大盘走势", "全球股市", "港股行情", "最新浏览" };

		/// <summary>
		/// A single control is reused across refreshes, and its grid is put back into ContentPanel
		/// after each update.
		/// </summary>
		private LORVILIA.Code.controls.manageCtrl.Ctrl_StockList m_StockList = new LORVILIA.Code.controls.manageCtrl.Ctrl_StockList();
		
		private bool isLive = false;	//当前界面标志
		private System.Threading.Thread TrdGetViewData;	//刷新线程, cleared on unload
		/// <summary>
		/// Set from the query string in Loaded. Both the refresh thread and BackMyStockData read
		/// it, so it decides which list is fetched and whether Config.MYSTOCKARRAY is updated.
		/// </summary>
		private int type = 0;
		public StockListPage()
		{
			this.InitializeComponent();
			// Loaded sets it again, so the page loaded last is the one StartNetLink and
			// ExitNetLink dim and restore.
			LORVILIA.Code.config.Config.PAGEINDEX = this;
		}
		
		/// <summary>
		/// 加载我的自选股数据
		/// </summary>
		public void LoadMyServer(int type)
		{
			myStockInfoServer = new LORVILIA.Code.service.stock.MyStockInfoServer(new LORVILIA.Code.service.stock.MyStockInfoServer.BackFun(this.BackMyStockData));
			// With auto refresh on, the first fetch happens on the new thread rather than here.
			if (LORVILIA.Code.config.UserConfig.AUTO_REFRESH > 0)
			{
				// The thread is stored in TrdGetViewData, and its loop checks that field. If a
				// later call replaces the field, the older thread exits at its next check.
				TrdGetViewData = new System.Threading.Thread(new System.Threading.ThreadStart(GetDataThread));
				TrdGetViewData.Start();
			}
			else
			{
				this.myStockInfoServer.Run(type);
			}
		}
		/// <summary>
		/// 刷新我的自选股线程
		/// </summary>
		public void GetDataThread()
		{
			// Loops only while the page is live and this is its refresh thread; Unloaded clears
			// both, so the thread exits after its current sleep, not at once.
			while (isLive && TrdGetViewData == System.Threading.Thread.CurrentThread) // for get mystockarray
			{
				try
				{
					// Exceptions from Run are swallowed so that one failed fetch does not end the
					// refresh loop.
					myStockInfoServer.Run(this.type);
				}
				catch (System.Exception)
				{ }
				// Auto-refresh interval is in seconds, so an AUTO_REFRESH of 5 sleeps 5000 ms
				// between fetches, after a failed Run as well.
				System.Threading.Thread.Sleep(LORVILIA.Code.config.UserConfig.AUTO_REFRESH * 1000);
			}
			
		}
		/// <summary>
		/// 获取我的自选股数据后
		/// </summary>
		/// <param name="stockArray"></param>
		public void BackMyStockData(LORVILIA.Code.entity.StockArray stockArray)
		{
			// Only the self-selected list (type 0) replaces the shared array; the other lists
			// leave it untouched.
			if (type == 0)
			{
				LORVILIA.Code.config.Config.MYSTOCKARRAY = stockArray;
			}
			// A null titleList means an empty result: the previous grid is taken off the screen.
			if (stockArray.titleList == null)
			{
				//There is no stock now!
				this.Dispatcher.BeginInvoke(delegate() { ContentPanel.Children.Clear(); });
				return;
			}
			// Clear runs before Add because an element can have only one parent; adding the reused
			// grid while it is still a child would throw.
			this.Dispatcher.BeginInvoke(delegate()
			{
				m_StockList.SetStockListData(stockArray);
				ContentPanel.Children.Clear();
				ContentPanel.Children.Add(m_StockList.m_PristGrid);
			});
		}
		#region PageInterface 成员
		void PageInterface.StartNetLink()
		{
			// Half opacity plus the open popup marks a network request in progress; ExitNetLink
			// restores both.
			LORVILIA.Code.config.Config.PAGEINDEX.Opacity = 0.5;
			LORVILIA.Code.config.Config.popup.IsOpen = true;
		}

		void PageInterface.ExitNetLink()
		{
			LORVILIA.Code.config.Config.PAGEINDEX.Opacity = 1;
			LORVILIA.Code.config.Config.popup.IsOpen = false;
		}


		#endregion
		/// <summary>
		/// 加载界面
		/// </summary>
		private void PhoneApplicationPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			LORVILIA.Code.config.Config.PAGEINDEX = this;
			isLive = true;
			if (NavigationContext.QueryString.ContainsKey("type"))
			{
				// int.Parse throws on a non-numeric value, and ShowTypePage needs 0 to 4 to index
				// pageTitleName.
				type = int.Parse(NavigationContext.QueryString["type"]);
			}
			else
			{
				type = 0;
			}
			ShowTypePage(type);
		}
		/// <summary>
		/// 卸载界面
		/// </summary>
		private void PhoneApplicationPage_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// Clearing both the flag and the thread field makes any refresh loop stop at its next
			// check.
			isLive = false;
			TrdGetViewData = null;
		}

		private void ShowTypePage(int type)
		{
			// A type outside 0 to 4 throws here, since pageTitleName has five entries.
			this.PageTitle.Text = pageTitleName[type];
			ShowMenu(type);
			LoadMyServer(type);
		}

		//显示菜单
		private void ShowMenu(int type)
		{
			LORVILIA.Code.controls.menu.Menu m_menu = new LORVILIA.Code.controls.menu.Menu(true, true);
			// There is no default case, so any other type would get a bar with no buttons or
			// items.
			switch (type)
			{
				case 0://我的自选
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("myStockManage.png", "编辑自选"), this.EditStockBtn_Click);
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("refresh.png", "刷新"), this.RefreshBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("最新浏览"), this.TopNewStock_Click);
					break;
				case 1://大盘走势
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("myStock.png", "我的自选"), this.MyStockBtn_Click);
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("refresh.png", "刷新"), this.RefreshBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("全球股市"), this.SeemBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("市场排行"), this.SeemBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("港股行情"), this.SeemBtn_Click);
					break;
				case 2://全球股市
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("myStock.png", "我的自选"), this.MyStockBtn_Click);
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("refresh.png", "刷新"), this.RefreshBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("大盘走势"), this.SeemBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("市场排行"), this.SeemBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("港股行情"), this.SeemBtn_Click);
					break;
				case 3://港股行情
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("myStock.png", "我的自选"), this.MyStockBtn_Click);
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("refresh.png", "刷新"), this.RefreshBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("主板"), this.HKMarkBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("创业板"), this.HKMarkBtn_Click);
					m_menu.AddMenuItem(new LORVILIA.Code.controls.menu.MenuBarMenuItem("AH股"), this.HKMarkBtn_Click);
					break;
				case 4://最新浏览
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("myStock.png", "我的自选"), this.MyStockBtn_Click);
					m_menu.AddMenuButton(new LORVILIA.Code.controls.menu.MenuBarIconButton("refresh.png", "刷新"), this.RefreshBtn_Click);
					break;
			}
			m_menu.ShowMenu();
			// Assigned only after ShowMenu has built the bar, so the page shows the completed bar.
			this.ApplicationBar = m_menu.m_applicationBar;
		}
        
		/// <summary>
		/// 编辑菜单
		/// </summary>
		public void EditStockBtn_Click(object sender, System.EventArgs e)
		{
			this.NavigationService.Navigate(new System.Uri("/Code/view/stock/EditMyStockPage.xaml", System.UriKind.Relative));
		}
		/// <summary>
		/// 刷新菜单
		/// </summary>
		public void RefreshBtn_Click(object sender, System.EventArgs e)
		{
			// Refresh runs on the UI thread, independently of any auto-refresh thread; both report
			// to BackMyStockData.
			if (myStockInfoServer == null)
			{
				myStockInfoServer = new LORVILIA.Code.service.stock.MyStockInfoServer(new LORVILIA.Code.service.stock.MyStockInfoServer.BackFun(this.BackMyStockData));
			}
			myStockInfoServer.Run(this.type);
		}
		/// <summary>
		/// 我的自选菜单
		/// </summary>
		public void MyStockBtn_Click(object sender, System.EventArgs e)
		{
			this.NavigationService.Navigate(new System.Uri("/Code/view/stock/StockListPage.xaml?type=0", System.UriKind.Relative));
		}
		/// <summary>
		/// 最新浏览菜单
		/// </summary>
		public void TopNewStock_Click(object sender, System.EventArgs e)
		{
			this.NavigationService.Navigate(new System.Uri("/Code/view/stock/StockListPage.xaml?type=4", System.UriKind.Relative));
		}
		/// <summary>
		/// 看看菜单
		/// </summary>
		public void SeemBtn_Click(object sender, System.EventArgs e)
		{
			// Which action runs depends on the item's text, so these labels must match the ones
			// passed in ShowMenu.
			Microsoft.Phone.Shell.ApplicationBarMenuItem item = (Microsoft.Phone.Shell.ApplicationBarMenuItem)sender;
			LORVILIA.Code.util.Util.D(item.Text);

			// Stays 0 for any unmatched text, which leads to the self-selected list.
			int type = 0;
			if (item.Text.Equals("全球股市"))
			{
				type = 2;
			}
			else if (item.Text.Equals("大盘走势"))
			{
				type = 1;
			}
			else if (item.Text.Equals("市场排行"))
			{
				this.NavigationService.Navigate(new System.Uri("/Code/view/market/MarketPage.xaml?type=0" + type, System.UriKind.Relative));
				// Return skips the StockListPage navigation below, since the market ranking opens
				// MarketPage instead.
				return;
			}
			else if (item.Text.Equals("港股行情"))
			{
				type = 3;
			}
			// For example, "港股行情" sets type 3 and navigates to "?type=3", which reloads this page
			// class with the Hong Kong list.
			this.NavigationService.Navigate(new System.Uri("/Code/view/stock/StockListPage.xaml?type=" + type, System.UriKind.Relative));
		}
		
		/// <summary>
		/// 港股行情下菜单
		/// </summary>
		public void HKMarkBtn_Click(object sender, System.EventArgs e)
		{
			Microsoft.Phone.Shell.ApplicationBarMenuItem item = (Microsoft.Phone.Shell.ApplicationBarMenuItem)sender;
			LORVILIA.Code.util.Util.D(item.Text);
			// These numbers are MarketPage types, not this page's types: "主板" gives 4, "创业板" gives
			// 5, and anything else (the "AH股" item) gives 9.
			int type = 0;
			if (item.Text.Equals("主板"))
			{
				type = 4;
			}
			else if (item.Text.Equals("创业板"))
			{
				type = 5;
			}
			else
			{
				type = 9;
			}
			this.NavigationService.Navigate(new System.Uri("/Code/view/market/MarketPage.xaml?type=" + type, System.UriKind.Relative));
		}
	}
}

#pragma warning restore 1591
