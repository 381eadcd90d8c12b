/*
 * Drives the app through a simulated phone and a fake quote server to check the settings pages,
 * the guide, feedback and the disclaimer. Each test opens its own Phone in a using block and waits
 * for HomePage before navigating, since pages are reached by relative XAML URIs whose query string
 * picks the variant. Settings chosen on screen are checked in UserConfig and Config. Their effects
 * are checked in the server's request log, in the message-box texts collected in phone.Messages
 * and in the text description of the screen.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.view;
using LORVILIA.Code.view.info;
using LORVILIA.Code.view.stock;
using System.Linq;
using Microsoft.Phone;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>Settings, the guide, feedback and the disclaimer.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Settings chosen here must reach UserConfig at once and survive a restart. A reset must
        /// change nothing when declined and restore defaults and empty stored lists when accepted.
        /// </summary>
        [Fact]
        public void SettingsAreStoredSurviveARestartAndResetAsks()
        {
            // A fresh directory per run, named with a GUID, so no settings from earlier runs are
            // read; phone.Start() below reopens this same storage, which is what lets the restart
            // prove persistence.
            string storage = Path.Combine(Path.GetTempPath(), "lorvilia-settings-" + Guid.NewGuid().ToString("N"));
            using (Phone phone = new Phone(storage: storage))
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=0", UriKind.Relative));
                phone.WaitForPage<SettingPage>();
                // Open the RefreshNum picker, pick the 10-second option and confirm; the value is
                // asserted before the screen check, so it must be written on confirm, not later.
                phone.Tap("RefreshNum");
                phone.Tap("高速型10秒一次");
                phone.Tap("确定");
                Assert.Equal(10, UserConfig.AUTO_REFRESH);
                phone.WaitForScreen("#RefreshNum \"高速型10秒一次\"");
                // Tapping the colour row toggles it to the rise-green, fall-red label checked on
                // the next line.
                phone.Tap("UpDownSetting");
                phone.WaitForScreen("\"红色跌 绿色涨\"");

                // Restart on the same storage: 10 and 2 can only come back from what was stored, 2
                // being the value the toggled colour setting leaves in KLINE_COLOR.
                phone.Start();
                phone.WaitForPage<HomePage>();
                Assert.Equal(10, UserConfig.AUTO_REFRESH);
                Assert.Equal(2, UserConfig.KLINE_COLOR);

                // Seed one subscription, one column and one recently browsed stock so the reset
                // can be shown to empty all three lists.
                LORVILIA.Code.util.MyInfoOp.AddSubscribe("银行");
                LORVILIA.Code.util.MyInfoOp.AddColumn("要闻#/Code/view/info/InfoCentrePage.xaml?type=0");
                LORVILIA.Code.util.MyStockOp.AddTopBrowseStockList("600519.sh");
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=0", UriKind.Relative));
                phone.WaitForPage<SettingPage>();
                // With Cancel as the message-box answer, the reset must leave the refresh interval
                // at 10.
                phone.Answer = MessageBoxResult.Cancel;
                phone.Tap("恢复默认设置");
                Assert.Equal(10, UserConfig.AUTO_REFRESH);
                // With OK, the confirmation text is recorded, the interval returns to 30 and the
                // colour label returns to rise-red, fall-green.
                phone.Answer = MessageBoxResult.OK;
                phone.Tap("恢复默认设置");
                Assert.Contains("此次操作，将要恢复系统默认值？", phone.Messages);
                Assert.Equal(30, UserConfig.AUTO_REFRESH);
                phone.WaitForScreen("\"红色涨 绿色跌\"");
                Assert.Empty(UserConfig.SUBSCRIBELIST);
                Assert.Empty(UserConfig.COLUMNLIST);
                Assert.Empty(Config.TOP_BROWSE_STOCK_LIST);

                // The system-info row shows the server address the app talks to and the app
                // version.
                phone.Tap("系统信息");
                phone.WaitForScreen("\"servers1：" + phone.Server.BaseUrl + "\"");
                Assert.Contains("\"版本信息为：" + Config.VERSION + "\"", PhoneDevice.Describe());
            }
        }

        /// <summary>
        /// The refresh interval sets how many list requests reach the server over time, and the
        /// colour setting changes how a price and the quote arrow are drawn.
        /// </summary>
        [Fact]
        public void TheRefreshIntervalAndTheColourSettingReachTheListsAndTheQuote()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                Func<string, int> sent = type => phone.Server.Requests.Count(r => r == "F_WP_DataListPage?type=" + type);
                // Each choice holds the picker label, the list page type and the type name in the
                // request. choice[1] also serves as the expected request count: 1 for no auto
                // refresh, 2 for the 10-second refresh.
                foreach (string[] choice in new[] { new[] { "不自动刷新", "1", "dapan" }, new[] { "高速型10秒一次", "2", "global" } })
                {
                    PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=0", UriKind.Relative));
                    phone.WaitForPage<SettingPage>();
                    phone.Tap("RefreshNum");
                    phone.Tap(choice[0]);
                    phone.Tap("确定");
                    PhoneDevice.Frame.Navigate(new Uri("/Code/view/stock/StockListPage.xaml?type=" + choice[1], UriKind.Relative));
                    phone.WaitForPage<StockListPage>();
                    // After 5 s only the initial load has been sent. The wait for a second request
                    // either times out, with no refresh leaving the count at 1, or sees the
                    // 10-second refresh at about 10 s, giving 2.
                    PhoneDevice.Wait(5000);
                    Assert.Equal(1, sent(choice[2]));
                    PhoneDevice.WaitFor(() => sent(choice[2]) > 1, 8000);
                    Assert.Equal(int.Parse(choice[1]), sent(choice[2]));
                }

                // 红色跌 绿色涨: a rise shows green in the lists and the green up arrow on the quote.
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=0", UriKind.Relative));
                phone.WaitForPage<SettingPage>();
                phone.Tap("UpDownSetting");
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/stock/StockListPage.xaml?type=0", UriKind.Relative));
                phone.WaitForPage<StockListPage>();
                // The price of 600000.sh is formatted to two decimals as the list shows it, so the
                // screen line can be matched with its colour.
                QuoteServer.Stock s = phone.Server.Stocks.First(x => x.Code == "600000.sh");
                phone.WaitForScreen("\"" + s.Last.ToString("0.00") + "\" Green");
                phone.Tap("Button#1");
                phone.WaitForPage<StockDetailPage>();
                phone.WaitForScreen("/Image/greenUp.png");
            }
        }

        /// <summary>
        /// Leaving a page and coming back must resume a single refresh loop, not start a second one
        /// next to the first.
        /// </summary>
        [Fact]
        public void APageShownAgainRefreshesWithOneLoop()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                // The refresh value is written straight into storage, and the restart makes every
                // page start with it.
                UserConfig.WriteRefresh(2);
                phone.Start();
                phone.WaitForPage<HomePage>();
                // Each page: the request its refresh loop sends, and how long it is away.
                string[][] pages =
                {
                    new[] { "", "F_WP_DataListPage?type=mystocks", "3000" },
                    new[] { "/Code/view/stock/StockListPage.xaml?type=1", "F_WP_DataListPage?type=dapan", "0" },
                    new[] { "/Code/view/market/MarketPage.xaml?type=0", "F_WP_SortStockDataListPage", "0" },
                    new[] { "/Code/view/stock/StockDetailPage.xaml?id=600000.sh", "F_WP_NewPriceDataPage", "0" },
                };
                // The first entry has no URI and so tests the home page as it stands. Every other
                // entry is navigated to and its page object recorded, so the back step can be
                // checked to return that same instance.
                foreach (string[] page in pages)
                {
                    object shown = PhoneDevice.Page;
                    if (page[0] != "")
                    {
                        PhoneDevice.Frame.Navigate(new Uri(page[0], UriKind.Relative));
                        Assert.True(PhoneDevice.WaitFor(() => PhoneDevice.Page != shown, 5000));
                        shown = PhoneDevice.Page;
                        PhoneDevice.Wait(500);
                    }
                    PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=0", UriKind.Relative));
                    phone.WaitForPage<SettingPage>();
                    // Only the home page is left away longer, for 3000 ms; the others go straight
                    // back.
                    PhoneDevice.Wait(int.Parse(page[2]));
                    PhoneDevice.Back();
                    Assert.True(PhoneDevice.WaitFor(() => PhoneDevice.Page == shown, 5000));
                    // Past the loads of the page being shown again, one loop sends two in four seconds.
                    PhoneDevice.Wait(1000);
                    // Count over 4 s after a 1 s settle. The range 1 to 3 allows for timing jitter
                    // around one loop's two requests, while two loops would push the count higher.
                    int sent = phone.Server.Requests.Count(r => r.StartsWith(page[1]));
                    PhoneDevice.Wait(4000);
                    Assert.InRange(phone.Server.Requests.Count(r => r.StartsWith(page[1])) - sent, 1, 3);
                }
            }
        }

        /// <summary>
        /// The help variant of the settings page (type=1) opens popups for customer service and
        /// about; confirming closes the popup, which shows as no "[popup]" left in the screen
        /// description.
        /// </summary>
        [Fact]
        public void TheCustomerServiceAndAboutRowsShowTheirPopups()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=1", UriKind.Relative));
                phone.WaitForPage<SettingPage>();
                phone.Tap("客服电话");
                phone.WaitForScreen("\"帮助-客服电话\"");
                phone.Tap("确定");
                Assert.DoesNotContain("[popup]", PhoneDevice.Describe());
                phone.Tap("关于");
                phone.WaitForScreen("\"帮助-关于\"");
                Assert.Contains("\"" + Config.VERSION + "\"", PhoneDevice.Describe());
            }
        }

        /// <summary>
        /// The guide opens an entry's text from the server, and feedback is refused while empty and
        /// acknowledged once text is typed.
        /// </summary>
        [Fact]
        public void TheGuideOpensAnEntrysTextAndFeedbackIsAcknowledged()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/OperatePage.xaml", UriKind.Relative));
                phone.WaitForPage<OperatePage>();
                phone.WaitForScreen("K线");
                phone.Tap("K线");
                phone.WaitForPage<TextPage>();
                // The text page shows the third field of the server's help entry at index 8, the
                // entry the tapped K线 row leads to.
                phone.WaitForScreen(phone.Server.Help[8][2]);

                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/IdeaPage.xaml", UriKind.Relative));
                phone.WaitForPage<IdeaPage>();
                phone.Tap("YiJianOK");
                // Submitting with an empty box records the prompt asking for input.
                Assert.Contains("请输入意见代码！", phone.Messages);
                PhoneDevice.Type((TextBox)PhoneDevice.Find("IdeaText"), "行情很快");
                phone.Tap("YiJianOK");
                phone.WaitForPage<IdeaOkPage>();
                phone.WaitForScreen("已收到您的意见：行情很快");
                phone.Tap("确定");
                // Confirming the acknowledgement returns to the settings page.
                phone.WaitForPage<SettingPage>();

                // TextPage with id=1 shows the server's disclaimer text.
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/TextPage.xaml?id=1", UriKind.Relative));
                phone.WaitForPage<TextPage>();
                phone.WaitForScreen(phone.Server.Texts["disclaimer"][2]);
            }
        }
    }
}
