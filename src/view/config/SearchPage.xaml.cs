/*
 * Runs two searches on one pivot page, stock codes and news items, each sent through its own
 * server object whose callback fills the page. Stock replies are appended to sumSearchStockObj and
 * rebound, while each news reply replaces the list control. Touch handling pages through results:
 * OnMouseMove measures how far a drag goes once the list sits at an edge and shows hints or arms a
 * flag, and OnManipulationCompleted then requests the next or previous page. Tapping a stock opens
 * its detail page, and image buttons add a stock to or remove it from the my-stock list.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using LORVILIA.Code.config;

using LORVILIA.Code.controls.homeCtrl;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.entity;
using LORVILIA.Code.service;
using LORVILIA.Code.service.info;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.util;

namespace LORVILIA.Code.view.config
{
    public partial class SearchPage : PhoneApplicationPage,PageInterface
    {
        /// <summary>
        /// Bound as the stock list's DataContext and rebuilt from the accumulated results on every
        /// non-empty stock reply.
        /// </summary>
        public ObservableCollection<Model> m_ReviewList;
        List<Stock> m_StrSearchList;
        Stock m_SearchStock;
        NewsListServer newsListServer;
        SearchStockServer searchStockServer;
        public InfoListObj infoListObj;
        /// <summary>
        /// Last tapped row of the stock list, used as an index into sumSearchStockObj.stockList.
        /// </summary>
        int m_Index=-1;
        /// <summary>
        /// News result control; null until the first non-empty news reply, which is why the
        /// handlers check it before use.
        /// </summary>
        Ctrl_ListBox listBox;
        /// <summary>
        /// Accumulates stock results across the pages of one query; it is cleared only when a new
        /// stock search starts.
        /// </summary>
        public SearchStock sumSearchStockObj = new SearchStock();


        /// <summary>
        /// Both servers get this page's callbacks here, so every later Run delivers its reply to
        /// BackInfoData or BackStockData.
        /// </summary>
        public SearchPage()
        {
            
            InitializeComponent();
            // Registers this page as the current page in shared config; Loaded repeats this when
            // the page is shown again.
            Config.PAGEINDEX = this;
            Menu menu = new Menu(true, false);
            menu.ShowMenu();
            ApplicationBar = menu.m_applicationBar;           
            
             
            m_StrSearchList = new List<Stock>();
            m_SearchStock = new Stock();
            newsListServer = new NewsListServer(BackInfoData);  
            searchStockServer = new SearchStockServer(BackStockData);                 
        }
        /// <summary>
        /// Keeps the reply so its paging flags and addresses drive later drags, and publishes its
        /// items in Config.INDEX_INFO_LIST. UI work goes through the dispatcher so it runs on the
        /// UI thread whatever thread delivers the reply.
        /// </summary>
        public void BackInfoData(InfoListObj infoListObj)
        {
            this.infoListObj = infoListObj;
            
            Config.INDEX_INFO_LIST = infoListObj.infoList;
            // An empty reply shows a not-found message and leaves the current list on screen,
            // while infoListObj now holds the empty reply.
            if (this.infoListObj.infoList.Count == 0)
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    MessageBox.Show("所查询资讯不存在", "提示", MessageBoxButton.OK);
                });
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    // A fresh control replaces the old one on each reply, so a previous or next
                    // page replaces what was shown rather than adding to it.
                    listBox = new Ctrl_ListBox();
                    listBox.SetListBoxData(infoListObj.infoList, 5);
                    SearcchInfoListPanel.Children.Clear();
                    SearcchInfoListPanel.Children.Add(listBox.m_ListBox);
                });
            }

        }
        /// <summary>
        /// Keeps the latest reply so its nxtFlag and nxtAd govern the next load, even when that
        /// reply is empty.
        /// </summary>
        public void BackStockData(SearchStock searchStock)
        {
            searchStockObj = searchStock;            
            // A new Models is built for each reply and fed the whole accumulated result, so after
            // each non-empty reply the bound list holds every page loaded so far.
            Models models = new Models();
            
            // An empty reply only shows a not-found message; rows already accumulated stay bound.
            if (searchStockObj.stockList.Count == 0)
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    MessageBox.Show("所查询股票代码不存在", "提示", MessageBoxButton.OK);
                });
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    // Results are appended inside the dispatcher call, so the shared list is
                    // changed only on the UI thread where it is bound; each call appends its own
                    // reply.
                    for (int i = 0; i < searchStock.stockList.Count(); i++)
                    {
                        sumSearchStockObj.stockList.Add(searchStock.stockList[i]);
                    }
                    models.SetSearchStockData(sumSearchStockObj);
                    m_ReviewList = models.GetReviewList();
                    StockSearchList.DataContext = m_ReviewList;
                });
            }            
        }
        private void StockSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // A fixed keyword, compared in lower case, opens the service settings page instead of
            // starting a search.
            if(StockSearchText.Text.ToLower().Equals("a1b2c1"))
            {
                PhoneApplicationFrame RootFrame = ((App)Application.Current).RootFrame;
                RootFrame.Navigate(new Uri("/Code/view/config/ServiceSetting.xaml", UriKind.Relative));
                return;
            }
            m_StrSearchList.Clear();
            // A new search drops earlier pages so appended results don't mix with a previous
            // query, and takes them off the list.
            sumSearchStockObj.stockList.Clear();
            // Unbinding empties the visible list until the new reply is bound.
            StockSearchList.DataContext = null;
            searchStockServer.Run(StockSearchText.Text, "0");
        }

        private void InfoSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // An empty or null keyword is refused with a prompt and no request is sent.
            if (infoTextBox.Text == null || infoTextBox.Text.Equals(""))
            {
                MessageBox.Show("查询关键字不能为空", "提示", MessageBoxButton.OK);
                return;
            }
            // The request URL is the configured base followed by the keyword as typed; the reply
            // arrives in BackInfoData.
            string url = ConfigStr.SER_INFOLIST_URL + "Type=1&Key=" + infoTextBox.Text + "&range=";
           
            newsListServer.Run(url);            
        }

        private void StockSearchList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 in Unloaded, or unbinding the list, raises this event
            // with no item, which this check ignores.
            if (StockSearchList.SelectedItem != null)
            {
                m_Index = StockSearchList.SelectedIndex;


                // The row index is used directly on the accumulated stock list, so the bound rows
                // must keep the same order and count as sumSearchStockObj.stockList.
                String id = sumSearchStockObj.stockList[m_Index].code;
                
                // The stock code reaches the detail page as the id query value.
                NavigationService.Navigate(new Uri("/Code/view/stock/StockDetailPage.xaml?id="+id, UriKind.Relative));
            }
        }

        private void InfoSearchList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Dims whichever page is registered in Config.PAGEINDEX to half opacity and opens the
        /// shared popup; ExitNetLink undoes both, so the two calls are meant to pair up.
        /// </summary>
        public void StartNetLink() 
        {
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }

        public void ExitNetLink() 
        {
            Config.PAGEINDEX.Opacity = 1;
            Config.popup.IsOpen = false;
        }
        /// <summary>
        /// Set when a touch manipulation starts and cleared by the first mouse move at a list edge,
        /// which then records validStartOffset as the start of the drag.
        /// </summary>
        bool mplStarted;
        /// <summary>
        /// Vertical distance in pixels from validStartOffset to the latest pointer position;
        /// negative means the finger moved up.
        /// </summary>
        double downOffset = 0;
        /// <summary>
        /// ScrollViewers found inside the active list on the latest mouse move.
        /// </summary>
        List<ScrollViewer> scrollBarList;

        double validStartOffset;
        SearchStock searchStockObj;
        /// <summary>
        /// Selected pivot tab: 0 is the stock list, any other index the news list.
        /// </summary>
        int pivotIndex;
        PivotItem indexPivotItem;
        /// <summary>
        /// Armed by a long enough upward drag at the bottom of the stock list and consumed by
        /// OnManipulationCompleted to load one more page.
        /// </summary>
        bool isMoreNode = false;

        /// <summary>
        /// Resetting downOffset keeps a drag made on the previous tab from triggering a load on
        /// this one; the news list also loses its selection.
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            downOffset = 0;
            pivotIndex = ((Pivot)sender).SelectedIndex;
            indexPivotItem = (PivotItem)((Pivot)sender).SelectedItem;

            if (scrollBarList != null)
            {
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


        protected override void OnManipulationStarted(System.Windows.Input.ManipulationStartedEventArgs e)
        {
            base.OnManipulationStarted(e);
            // Marks a new gesture so the next edge move in OnMouseMove takes a fresh start
            // position.
            mplStarted = true;
        }

        /// <summary>
        /// Acts, when the finger lifts, on the drag distance and flags gathered by OnMouseMove.
        /// </summary>
        protected override void OnManipulationCompleted(System.Windows.Input.ManipulationCompletedEventArgs e)
        {

            if (scrollBarList != null)
            {
                foreach (ScrollViewer sv in scrollBarList)
                {
                    if (infoListObj != null && pivotIndex == 1)
                    {
                        bool slidToMax = false;

                        // At an edge means within 1 pixel of the bottom or a VerticalOffset under
                        // 2; either edge counts for both drag directions.
                        if ((sv.ScrollableHeight - sv.VerticalOffset < 1) || (sv.VerticalOffset - 1 < 1))
                        {
                            slidToMax = true;
                        }


                        // Loads the previous news page only if the drag went down more than 20
                        // pixels, the reply offers a previous page, and OnMouseMove already showed
                        // the hint; hiding the hint stops a repeat until it is shown again.
                        if (downOffset > 20 && slidToMax && infoListObj.preFlag == 1 && listBox.upText.Visibility == Visibility.Visible)
                        {
                            LoadPrePage();

                            listBox.upText.Visibility = Visibility.Collapsed;
                        }
                        else if (downOffset < -20)
                        {
                            // An upward drag past 20 pixels with a next page offered and its hint
                            // visible loads the next page; for example a start at 400 and a
                            // release at 370 gives -30 and loads.
                            if (slidToMax && infoListObj.nxtFlag == 1 && listBox.downText.Visibility == Visibility.Visible)
                            {
                                LoadNextPage();


                                listBox.downText.Visibility = Visibility.Collapsed;

                            }
                        }
                    }
                    else if (searchStockObj != null && downOffset < -80 && searchStockObj.nxtFlag == 1 && isMoreNode)
					{
						// The stock tab needs an upward drag past 80 pixels, a next page and
						// isMoreNode set by OnMouseMove; clearing the flag before loading limits
						// one gesture to one request.
						isMoreNode = false;
						LoadStockNextPage();
					}
                }
            }
            base.OnManipulationCompleted(e);
        }

        /// <summary>
        /// Tracks drags on the list of the current tab and prepares the hints and flags that
        /// OnManipulationCompleted checks.
        /// </summary>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            ListBox lb;
            if (pivotIndex == 0)
            {
                if (StockSearchList == null)
                {
                    // Returns before any tracking while the chosen list does not exist yet.
                    return;
                }
                lb = StockSearchList;
            }
            else
            {
                if (listBox == null || listBox.m_ListBox == null)
                {
                    return;
                }
                lb = listBox.m_ListBox;

            }

            // The viewers are looked up again on every move, since the news control is replaced
            // with each reply.
            scrollBarList = SearchPage.GetVisualChildCollection<ScrollViewer>(lb);

            if (scrollBarList != null)
            {
                foreach (ScrollViewer sv in scrollBarList)
                {
                    if (infoListObj != null && pivotIndex == 1)
                    {
                        bool slidToMax = false;
                        if ((sv.ScrollableHeight - sv.VerticalOffset < 1) || (sv.VerticalOffset - 1 < 1))
                        {
                            slidToMax = true;
                        }
                        // The start position is taken at the first move seen at an edge, not where
                        // the touch began, so scrolling toward the edge does not count toward the
                        // drag.
                        if (slidToMax)
                        {
                            if (mplStarted)
                            {
                                mplStarted = false;
                                validStartOffset = e.GetPosition(null).Y;
                            }
                            downOffset = e.GetPosition(null).Y - validStartOffset;
                        }

                        if (slidToMax)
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
                            if (slidToMax && infoListObj.nxtFlag == 1)
                            {
                                // Shows a hint naming items nxtFirstNum to nxtLastNum of the next
                                // page; its visibility is one of the conditions for loading on
                                // release.
                                String str = "向上滑动加载" + Convert.ToString(infoListObj.nxtFirstNum) + "至" + Convert.ToString(infoListObj.nxtLastNum) + "条资讯";
                                listBox.downText.Text = str;
                                listBox.downText.Visibility = Visibility.Visible;                               
                            }
                        }
                        if (downOffset > 20)
                        {
                            if (slidToMax && infoListObj.preFlag == 1)
                            {
                                // Same for the previous page, shown in the top hint when the drag
                                // goes down more than 20 pixels.
                                String str = "向下滑动加载" + Convert.ToString(infoListObj.preFirstNum) + "至" + Convert.ToString(infoListObj.preLastNum) + "条资讯";
                                listBox.upText.Text = str;
                                listBox.upText.Visibility = Visibility.Visible;                               
                            }
                        }
                    }
                    else
                    {
                        // On the stock tab the edges are matched exactly: offset 0 at the top and
                        // ScrollableHeight at the bottom.
                        if (sv.VerticalOffset == 0)
                        {
                            if (mplStarted)
                            {
                                mplStarted = false;
                                validStartOffset = e.GetPosition(null).Y;
                            }
                            downOffset = e.GetPosition(null).Y - validStartOffset;
                        }
                        if (sv.VerticalOffset == sv.ScrollableHeight)
                        {
                            if (mplStarted)
                            {
                                mplStarted = false;
                                validStartOffset = e.GetPosition(null).Y;
                            }
                            downOffset = e.GetPosition(null).Y - validStartOffset;
                        }
                        Util.D("前高度" + Convert.ToString(sv.VerticalOffset));
                        Util.D("总高度" + Convert.ToString(sv.ScrollableHeight));
						// An upward drag past 20 pixels at the bottom with a next page offered
						// arms isMoreNode; loading still waits for release and a drag past 80.
						if (searchStockObj != null && downOffset < -20)
						{
                            if (sv.VerticalOffset == sv.ScrollableHeight && searchStockObj.nxtFlag == 1)
							{
								isMoreNode = true;
							}
						}
                    }
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Collects each element of type T below parent in the visual tree, depth first.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A match is added and not searched further, so a T nested inside another T is not
                // collected.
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
        /// Requests the news page at the next-page address carried by the last reply; BackInfoData
        /// then replaces the shown list.
        /// </summary>
        public void LoadNextPage()
        {
            if (infoListObj != null)
            {
                newsListServer.Run(infoListObj.nxtAd);              
            }
        }
        /// <summary>
        /// Requests the next stock page from nxtAd; BackStockData appends it to the results already
        /// shown.
        /// </summary>
        public void LoadStockNextPage()
        {
            if (searchStockObj != null)
            {
                searchStockServer.Run(searchStockObj.nxtAd);
            }
        }
        /// <summary>
        /// Same as LoadNextPage, using the previous-page address preAd.
        /// </summary>
        public void LoadPrePage()
        {
            if (infoListObj != null)
            {
                newsListServer.Run(infoListObj.preAd);               
            }
        }
        /// <summary>
        /// Last clicked image button, kept so EditMyStock can change its icon when the reply
        /// arrives.
        /// </summary>
        ImageButton bt;
        
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            bt = (ImageButton)sender;
            // The button's current image decides the action: the add image sends operation 1, any
            // other image operation 2.
            Uri uri = ((BitmapImage)bt.ImageSource).UriSource;
            String uris = uri.ToString();
            // A new server is made per click, each delivering its reply to EditMyStock.
            myStockOpServer = new MyStockOpServer(EditMyStock);
            
            if (uris.Equals("/Image/addMyStock.png"))
            {
                myStockOpServer.Run(1, (String)bt.Content);
            }
            else 
            {
                myStockOpServer.Run(2, (String)bt.Content);
            }            
        }
        MyStockOpServer myStockOpServer;

        /// <summary>
        /// Parses msg.code as an integer, so a non-numeric code throws; codes other than 1, 2, 0
        /// and -1 are ignored.
        /// </summary>
        public void EditMyStock(Message msg)
        {
            int code = int.Parse(msg.code);
            switch(code)
            {
                 case 1:
                    // The local my-stock list is updated here, outside the dispatcher; only the
                    // icon swap runs on the UI thread.
                    MyStockOp.AddMyStock(msg.msg);
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        // After an add the button shows the delete image, so its next click
                        // removes.
                        bt.ImageSource = new BitmapImage(new Uri("/Image/delMyStock.png", UriKind.Relative));
                    });
                    break;
                 case 2:
                    MyStockOp.RemoveMyStock(msg.msg);
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        bt.ImageSource = new BitmapImage(new Uri("/Image/addMyStock.png", UriKind.Relative));
                    });
                    break;
                 case 0:
                     Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        // Code 0 reports that the stock is already in the list.
                        MessageBox.Show("自选股已存在", "提示", MessageBoxButton.OK);
                    });
                    break;
                 case -1:
                     Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        // Code -1 reports a failed operation and asks the user to retry.
                        MessageBox.Show("操作失败，请重试", "提示", MessageBoxButton.OK);
                    });
                    break;
                 default:
                    return;
            }
        }
        
        /// <summary>
        /// Clearing both selections lets a row tapped before leaving be tapped again, since
        /// SelectionChanged fires only on a change.
        /// </summary>
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (StockSearchList != null)
            {
                StockSearchList.SelectedIndex = -1;
            }
            if (listBox != null && listBox.m_ListBox != null)
            {
                listBox.m_ListBox.SelectedIndex = -1;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-registers the page when navigated back to, after another page has set
            // Config.PAGEINDEX.
            Config.PAGEINDEX = this;
        }

        private void StockSearchText_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing either search box empties it, so an earlier keyword must be typed again.
            StockSearchText.Text = "";
        }

        private void infoTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            infoTextBox.Text = "";
        }

         
     }
}
