/*
 * Runs the app through a Phone against its QuoteServer to check page navigation, the depth pages,
 * stock and news search, the hand-set server address and the article page. Most tests navigate the
 * root frame straight to a page URI, type into a named TextBox and tap by key. They then read the
 * screen description, the message log or the server's request log. The first test opens every page
 * URI in turn and fails if the app stops; each of the others follows one flow from HomePage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.view;
using LORVILIA.Code.view.config;
using LORVILIA.Code.view.stock;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>Every page opens with the query its callers pass; search and the server setting.</summary>
    public class PagesTests
    {
        [Fact]
        public void EveryPageOpensWithTheQueryItsCallersPass()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                // Each URI carries the query its callers build; inside the ad value, '*' stands
                // for '&' so the inner query survives as one parameter, as Util.AdToURL in
                // RulesTests shows.
                string[] uris =
                {
                    "/Code/view/stock/StockListPage.xaml?type=1", "/Code/view/market/MarketPage.xaml?type=4", "/Code/view/stock/DeepDataPage.xaml",
                    "/Code/view/info/InfoCentrePage.xaml", "/Code/view/info/MyFavoritePage.xaml", "/Code/view/config/SearchPage.xaml",
                    "/Code/view/config/SettingPage.xaml?type=0", "/Code/view/config/SettingPage.xaml?type=1", "/Code/view/config/ServiceSetting.xaml",
                    "/Code/view/stock/EditMyStockPage.xaml", "/Code/view/stock/StockDetailPage.xaml?id=600000.sh", "/Code/view/stock/StockDetailPage.xaml?id=HSI",
                    "/Code/view/info/InfoListPage.xaml?key=港股", "/Code/view/info/InfoTextPage.xaml?id=1004&type=TYPE_159",
                    "/Code/view/info/InfoTextPage.xaml?ad=F_InfoDataPage?InfoID=1001*InfoType=TYPE_159", "/Code/view/info/OperatePage.xaml",
                    "/Code/view/info/IdeaPage.xaml", "/Code/view/info/IdeaOkPage.xaml?YJ=好", "/Code/view/info/TextPage.xaml?id=1",
                    "/Code/view/info/TextPage.xaml?Title=分时&Ad=F_HelpText?id=7"
                };
                foreach (string uri in uris)
                {
                    // The page shown before navigating is kept so the wait can tell that a new one
                    // arrived; an app that stops also ends the wait, and the next assertion
                    // reports EndedBy.
                    PhoneApplicationPage before = PhoneDevice.Page;
                    PhoneDevice.Frame.Navigate(new Uri(uri, UriKind.Relative));
                    Assert.True(PhoneDevice.WaitFor(() => PhoneDevice.Page != before || !phone.App.IsRunning, 5000), uri);
                    // The pause lets the page's first loads run, so a failure during loading shows
                    // up as the app no longer running.
                    PhoneDevice.Wait(400);
                    Assert.True(phone.App.IsRunning, uri + ": " + phone.App.EndedBy);
                }

                PhoneDevice.Frame.Navigate(new Uri("/Code/view/stock/DeepDataPage.xaml", UriKind.Relative));
                phone.WaitForPage<DeepDataPage>();
                phone.WaitForScreen("资金流向");
                phone.Tap("资金流向");
                phone.WaitForPage<DepthDataDetailPage>();
                // The expected first row is the stock with the largest Amount among codes
                // containing ".s"; Button#1 should open its detail page, which shows the code in
                // parentheses.
                QuoteServer.Stock top = phone.Server.Stocks.Where(s => s.Code.Contains(".s")).OrderByDescending(s => s.Amount).First();
                phone.WaitForScreen(top.Name);
                phone.Tap("Button#1");
                phone.WaitForPage<StockDetailPage>();
                phone.WaitForScreen("(" + top.Code + ")");
            }
        }

        [Fact]
        public void BackOnTheSecondDepthTabShowsThatTabsTable()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/stock/DeepDataPage.xaml", UriKind.Relative));
                phone.WaitForPage<DeepDataPage>();
                phone.WaitForScreen("涨跌排行");
                phone.Tap("涨跌排行");
                phone.WaitForPage<DepthDataDetailPage>();
                // Selecting pivot index 1 shows the second tab; a is sorted by Percent ascending,
                // so a[0] is the lowest and the last element is the highest.
                PhoneDevice.Select((Pivot)PhoneDevice.Find("depthPivot"), 1);
                QuoteServer.Stock[] a = phone.Server.Stocks.Where(s => s.Code.Contains(".s")).OrderBy(s => s.Percent).ToArray();
                phone.WaitForScreen(a[0].Name);
                phone.Tap("Button#1");
                phone.WaitForPage<StockDetailPage>();
                // Counting requests before Back lets Skip(sent) look only at the requests the
                // return sends.
                int sent = phone.Server.Requests.Count;
                PhoneDevice.Back();
                phone.WaitForPage<DepthDataDetailPage>();
                // Waiting for the first depth_ request and then 500 ms more lets every reload
                // request arrive before checking that the falling table was asked for.
                Assert.True(PhoneDevice.WaitFor(() => phone.Server.Requests.Skip(sent).Any(r => r.Contains("type=depth_")), 5000));
                PhoneDevice.Wait(500);
                Assert.Contains(phone.Server.Requests.Skip(sent), r => r.Contains("type=depth_fall"));
                string screen = PhoneDevice.Describe();
                // The lowest-percent stock shows and the highest does not, so the table on screen
                // belongs to the second tab.
                Assert.Contains(a[0].Name, screen);
                Assert.DoesNotContain(a[a.Length - 1].Name, screen);
            }
        }

        [Fact]
        public void StockSearchListsMatchesWithTheirWatchlistIconAndSaysWhenNothingMatches()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SearchPage.xaml", UriKind.Relative));
                phone.WaitForPage<SearchPage>();
                PhoneDevice.Type((TextBox)PhoneDevice.Find("StockSearchText"), "银行");
                phone.Tap("查询");
                string screen = phone.WaitForScreen("招商银行 600036.sh");
                // The icon path shows the watchlist state: 600000.sh has the delete icon and
                // 600036.sh the add icon.
                Assert.Contains("\"600000.sh\" /Image/delMyStock.png", screen);
                Assert.Contains("\"600036.sh\" /Image/addMyStock.png", screen);

                // The icon adds the stock on the server and switches.
                phone.Tap("600036.sh");
                // Tapping the code adds the stock to the server's watchlist for Config.TOKEN and
                // flips its icon.
                phone.WaitForScreen("\"600036.sh\" /Image/delMyStock.png");
                Assert.Contains("600036.sh", phone.Server.Watchlist(Config.TOKEN));

                PhoneDevice.Type((TextBox)PhoneDevice.Find("StockSearchText"), "不存在的股");
                phone.Tap("查询");
                // An unmatched key raises the message and clears the earlier results.
                Assert.True(PhoneDevice.WaitFor(() => phone.Messages.Contains("所查询股票代码不存在"), 5000));
                Assert.DoesNotContain("600036.sh", PhoneDevice.Describe());
            }
        }

        [Fact]
        public void PullingUpAtTheEndOfTheStockResultsAppendsTheNextPage()
        {
            using (Phone phone = new Phone())
            {
                for (int i = 0; i < 25; i++)
                {
                    // Twenty-five stocks, 602000.sh to 602024.sh, named 样本0 to 样本24, with every
                    // price at 10 and no lists.
                    phone.Server.Stocks.Add(new QuoteServer.Stock { Code = (602000 + i) + ".sh", Name = "样本" + i, Lists = new string[0], Prev = 10, Open = 10, High = 10, Low = 10, Last = 10 });
                }
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SearchPage.xaml", UriKind.Relative));
                phone.WaitForPage<SearchPage>();
                PhoneDevice.Type((TextBox)PhoneDevice.Find("StockSearchText"), "样本");
                phone.Tap("查询");
                // The first page holds 20 results, 样本0 to 样本19.
                phone.WaitForScreen("样本19 602019.sh");
                Assert.DoesNotContain("样本20 ", PhoneDevice.Describe());

                // Pulling up appends the next page: 样本24 appears while 样本0 stays.
                PhoneDevice.Drag(null, new Point(240, 600), new Point(240, 400));
                string screen = phone.WaitForScreen("样本24 602024.sh");
                Assert.Contains("样本0 602000.sh", screen);
            }
        }

        [Fact]
        public void NewsSearchPagesByPullingAndSaysWhenTheKeywordIsEmptyOrUnmatched()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SearchPage.xaml", UriKind.Relative));
                phone.WaitForPage<SearchPage>();
                phone.Tap("资讯");
                phone.Tap("查询");
                // An empty keyword is refused with a message.
                Assert.Contains("查询关键字不能为空", phone.Messages);
                PhoneDevice.Type((TextBox)PhoneDevice.Find("infoTextBox"), "无此资讯");
                phone.Tap("查询");
                Assert.True(PhoneDevice.WaitFor(() => phone.Messages.Contains("所查询资讯不存在"), 5000));

                // Every title holds "（": 20 a page, pulling up shows the next 20, pulling down the previous.
                QuoteServer.News[] all = phone.Server.NewsItems.ToArray();
                PhoneDevice.Type((TextBox)PhoneDevice.Find("infoTextBox"), "（");
                phone.Tap("查询");
                // Unlike stock results, news pages replace each other: after pulling up, index 20
                // shows and index 19 is gone, and pulling down brings index 0 back.
                phone.WaitForScreen(all[19].Title);
                PhoneDevice.Drag(null, new Point(240, 600), new Point(240, 500));
                phone.WaitForScreen(all[20].Title);
                Assert.DoesNotContain(all[19].Title, PhoneDevice.Describe());
                PhoneDevice.Drag(null, new Point(240, 400), new Point(240, 500));
                phone.WaitForScreen(all[0].Title);

                phone.Tap(all[0].Title);
                phone.WaitForPage<LORVILIA.Code.view.info.InfoTextPage>();
                phone.WaitForScreen(all[0].Parts[0]);
            }
        }

        [Fact]
        public void AServerSetByHandTakesTheRequestsAndABadAddressIsRefused()
        {
            using (Phone phone = new Phone())
            using (QuoteServer.Server other = new QuoteServer.Server(Phone.FreePort()).Start())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SearchPage.xaml", UriKind.Relative));
                phone.WaitForPage<SearchPage>();
                // Searching with this text opens ServiceSetting instead of listing stocks.
                PhoneDevice.Type((TextBox)PhoneDevice.Find("StockSearchText"), "a1b2c1");
                phone.Tap("查询");
                phone.WaitForPage<ServiceSetting>();

                // An address without a port is refused and the box is emptied; Util.IsIp also
                // rejects an address without ":port".
                PhoneDevice.Type((TextBox)PhoneDevice.Find("ServiceText"), "localhost");
                phone.Tap("确定");
                Assert.Contains("请输入正确的服务器地址！", phone.Messages);
                Assert.Equal("", ((TextBox)PhoneDevice.Find("ServiceText")).Text);

                PhoneDevice.Type((TextBox)PhoneDevice.Find("ServiceText"), other.BaseUrl.Substring("http://".Length));
                phone.Tap("确定");
                Assert.Contains("服务器设置成功！", phone.Messages);
                phone.Tap("取消");
                phone.WaitForPage<SearchPage>();
                PhoneDevice.Type((TextBox)PhoneDevice.Find("StockSearchText"), "茅台");
                phone.Tap("查询");
                phone.WaitForScreen("贵州茅台 600519.sh");
                // The search made after setting the address reaches the other server.
                Assert.Contains(other.Requests, r => r.StartsWith("F_WP_SearchPage"));
            }
        }

        [Fact]
        public void AnArticleShowsItsTextAndItsFavouriteIsListed()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                QuoteServer.News n = phone.Server.NewsItems.First(x => x.Id == "1004");
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/InfoTextPage.xaml?id=1004&type=" + n.Type, UriKind.Relative));
                phone.WaitForPage<LORVILIA.Code.view.info.InfoTextPage>();
                phone.WaitForScreen(n.Parts[0]);
                // Describe lists the page title as #PageTitle followed by the text in quotes.
                Assert.Contains("#PageTitle \"" + n.Title + "\"", PhoneDevice.Describe());
                phone.Tap("收藏");
                // A favourite entry starts with the article title followed by '&'.
                Assert.Contains(UserConfig.FAVORLIST, f => f.StartsWith(n.Title + "&"));

                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/MyFavoritePage.xaml", UriKind.Relative));
                phone.WaitForPage<LORVILIA.Code.view.info.MyFavoritePage>();
                phone.WaitForScreen(n.Title);
            }
        }
    }
}
