/*
 * Builds the home-screen menu: a ListBox of twelve items, each with an icon, a label and a
 * subtitle, where tapping an item navigates the app's root frame to that item's page. The four
 * string arrays are parallel, so item i takes entry i of each. The item's position in the list is
 * the index used to pick the navigation target. ClearSelected resets the selection so that tapping
 * the same item again raises SelectionChanged once more.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LORVILIA.Code.util;
using Microsoft.Phone.Controls;

namespace LORVILIA.Code.controls.homeCtrl
{
    /// <summary>
    /// 首页左侧图片列
    /// </summary>
    public class Ctrl_HomeListBox
    {
        /// <summary>
        /// Created and filled by the constructor; its items are added in array order, which the
        /// SelectionChanged handler relies on to map an index back to a page.
        /// </summary>
        public ListBox m_ListBoxHome;
        /// <summary>
        /// Navigation targets, one per menu item; its length sets the item count, so strLable,
        /// strTitle and strMap need at least as many entries. Several entries open the same page
        /// and differ only in the "type" query value.
        /// </summary>
        public String[] strActionCode = { "/Code/view/stock/StockListPage.xaml?type=0", 
                                          "/Code/view/stock/StockListPage.xaml?type=1", 
                                          "/Code/view/market/MarketPage.xaml",
                                          "/Code/view/stock/StockListPage.xaml?type=2",
                                          "/Code/view/stock/StockListPage.xaml?type=3",
                                          "/Code/view/stock/DeepDataPage.xaml",
                                          "/Code/view/info/InfoCentrePage.xaml",
                                          "/Code/view/info/MyFavoritePage.xaml",
                                          "/Code/view/stock/StockListPage.xaml?type=4",
                                          "/Code/view/config/SearchPage.xaml",
                                          "/Code/view/config/SettingPage.xaml?type=0",
                                          "/Code/view/config/SettingPage.xaml?type=1"};

        public String[] strLable = { "自选股", "大盘走势", "市场排行", "全球股市", "港股行情", "深度数据", "资讯中心","我的资讯","最新浏览","查询","设置","帮助" };
        public String[] strTitle = { "查看关注的股票排行", "市场全景尽收眼底", "国内市场各类排行", "全球股市动态随时掌握", "香港市场全景动态", "资金流向深度决策", "最新资讯实时动态","收藏订阅信息一览","显示最新浏览过的股票","股票、新闻均可查询","功能设置","新手帮助" };
        /// <summary>
        /// Icon file names, each prefixed with "/Image/" to form a relative URI; for example, entry
        /// 0 becomes "/Image/HomeMyStock.png".
        /// </summary>
        public String[] strMap = { "HomeMyStock.png", "HomeGrail.png", "HomeMarket.png", "HomeGlobal.png", "HomeHongKong.png", "HomeDepth.png", "HomeInfor.png","HomeMyInfo.png","HomeNew.png","HomeSearch.png","HomeSetting.png","HomeHelp.png" };
        public Ctrl_HomeListBox()
        {
            m_ListBoxHome = new ListBox();
            AddHomeListBox();
        }
        /// <summary>
        /// 添加列表
        /// </summary>
        public void AddHomeListBox()
        {
            m_ListBoxHome.Margin = new Thickness(0, 0, 0, 0);
            // Every call appends items and subscribes the handler again at the end, so the
            // constructor's single call is what keeps one item and one handler per entry.
            for (int i = 0; i < strActionCode.Length; i++)
            {
                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Horizontal;
                StackPanel panel1 = new StackPanel();
                panel1.Orientation = Orientation.Vertical;

                Image image = new Image();
                String src = "/Image/" + strMap[i];
                image.Source = new BitmapImage(new Uri(src, UriKind.Relative));
                image.Height = 93;
                // Only Height is fixed at 93, and Fill stretches the icon to whatever width layout
                // gives it.
                image.Stretch = Stretch.Fill;

                TextBlock txt = new TextBlock();
                txt.Text = strLable[i];
                txt.Foreground = new SolidColorBrush(Colors.White);
                txt.FontSize = 38;

                txt.Margin = new Thickness(30, 0, 0, 0);
                panel1.Children.Add(txt);


                txt = new TextBlock();
                txt.Text = strTitle[i];
                txt.FontSize = 22;
                txt.Margin = new Thickness(30, 5, 0, 0);
                Color color = Color.FromArgb(255, 168, 168, 168);
                txt.Foreground = new SolidColorBrush(color);
                panel1.Children.Add(txt);

                panel.Children.Add(image);
                panel.Children.Add(panel1);

                panel.Margin = new Thickness(0, 0, 0, 47);
                m_ListBoxHome.Items.Add(panel);
            }
            m_ListBoxHome.SelectionChanged += new SelectionChangedEventHandler(m_ListBoxHome_SelectionChanged);
        }

        void m_ListBoxHome_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 in ClearSelected also raises this event, and this null
            // check keeps that case from navigating.
            if (m_ListBoxHome.SelectedItem != null)
            {
                int index = m_ListBoxHome.SelectedIndex;
                if (index > -1)
                {
                    // The index equals the array position because items were added in array order;
                    // for example, index 2 opens MarketPage.xaml.
                    String actoinCode = strActionCode[index];
                    Util.D("ListBoxSelectItemAD = " + actoinCode);
                    PhoneApplicationFrame frame = (App.Current as App).RootFrame;
                    frame.Navigate(new Uri(actoinCode, UriKind.Relative));
                }
            }
        }

        /// <summary>
        /// 清除滚动条选择项目
        /// </summary>
        public void ClearSelected(){
            if(m_ListBoxHome.SelectedItem != null){
                // A ListBox raises SelectionChanged only when the selection changes, so without
                // this reset, tapping the already-selected item would not navigate again.
                m_ListBoxHome.SelectedIndex =  -1;
            } 
         }
    }
}
