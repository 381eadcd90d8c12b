/*
 * Checks start-up as a user meets it: the home pivot's market, news and watchlist items, the exit
 * prompt on Back, the store offer for an update, and the endings without network or after a failed
 * start-up step. Several tests build Phone with start: false so the fake server's token result,
 * update version or the network can be set before phone.Start() runs the start-up sequence.
 * Results are read from the screen description, phone.Messages and phone.App.IsRunning.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.view;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>Start-up, the home pivot and leaving the app, as a user meets them.</summary>
    public class StartTests
    {
        [Fact]
        public void StartUpOpensTheHomePivotWithTheServersNewsAndWatchlist()
        {
            using (Phone phone = new Phone())
            {
                HomePage home = phone.WaitForPage<HomePage>();
                Assert.Contains("大盘走势", phone.WaitForScreen("市场排行"));

                // The home Pivot is found as the first child of the LayoutRoot grid; selecting
                // item 1 brings up the news list.
                PhoneDevice.Select(PhoneDevice.Find("LayoutRoot") is Grid ? (Pivot)((Grid)PhoneDevice.Find("LayoutRoot")).Children[0] : null, 1);
                // The first TYPE_159 item from the server must appear by title, followed by the
                // more-news link.
                string news = phone.WaitForScreen(phone.Server.NewsItems.First(n => n.Type == "TYPE_159").Title);
                Assert.Contains("更多资讯...", news);

                PhoneDevice.Select((Pivot)((Grid)PhoneDevice.Find("LayoutRoot")).Children[0], 2);
                string watch = phone.WaitForScreen("浦发银行");
                // The watchlist must show the server's last price and percent for 600000.sh, both
                // formatted to two decimals.
                QuoteServer.Stock spdb = phone.Server.Stocks.First(s => s.Code == "600000.sh");
                Assert.Contains("\"" + spdb.Last.ToString("0.00") + "\"", watch);
                string percent = spdb.Percent.ToString("0.00") + "%";
                Assert.Contains(percent, watch);

                // Tapping the % cell switches the column to the change amount.
                phone.Tap(percent);
                phone.WaitForScreen("\"" + spdb.Change.ToString("0.00") + "\"");
                Assert.Contains("刷新", PhoneDevice.Describe());
            }
        }

        /// <summary>
        /// Back on home must ask first: Cancel keeps the app running, with Back reported as
        /// handled, and only OK ends it.
        /// </summary>
        [Fact]
        public void BackOnHomeAsksAndOnlyOkEndsTheApp()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                phone.Answer = MessageBoxResult.Cancel;
                Assert.True(PhoneDevice.Back());
                Assert.True(phone.App.IsRunning);
                Assert.Contains("您将退出此程序？", phone.Messages);

                phone.Answer = MessageBoxResult.OK;
                PhoneDevice.Back();
                Assert.False(phone.App.IsRunning);
            }
        }

        /// <summary>
        /// An update version from the server makes start-up open the store page once and show a
        /// single message. The handler is removed in finally because Opened is a static event that
        /// would otherwise keep counting in other tests.
        /// </summary>
        [Fact]
        public void ANewerVersionOnTheServerOffersTheStoreFirst()
        {
            using (Phone phone = new Phone(start: false))
            {
                int opened = 0;
                System.Action<MarketplaceDetailTask> count = t => opened++;
                MarketplaceDetailTask.Opened += count;
                try
                {
                    phone.Server.UpdateVersion = "W1.10.01000.1207312.10000";
                    phone.Start();
                    phone.WaitForPage<HomePage>();
                    Assert.Equal(1, opened);
                    Assert.Single(phone.Messages);
                }
                finally { MarketplaceDetailTask.Opened -= count; }
            }
        }

        /// <summary>
        /// Without network the app shows its message and stops within 10 s, before any request
        /// reaches the server.
        /// </summary>
        [Fact]
        public void WithoutNetworkTheAppSaysSoAndEnds()
        {
            using (Phone phone = new Phone(start: false))
            {
                phone.Start(network: false);
                Assert.True(PhoneDevice.WaitFor(() => !phone.App.IsRunning, 10000));
                Assert.Contains("无法查找网络，请确认！", phone.Messages);
                Assert.Empty(phone.Server.Requests);
            }
        }

        /// <summary>
        /// Each case fails a different start-up step through the token result and the update
        /// version. The app must stop within 30 s and show the connection-problem message that
        /// carries the case's code.
        /// </summary>
        [Theory]
        [InlineData(5, "W1.10.01000.1207311.10000", "013")]
        [InlineData(0, "W1.10", "023")]
        public void AFailedStartUpStepEndsTheAppWithItsCode(int tokenResult, string version, string code)
        {
            using (Phone phone = new Phone(start: false))
            {
                phone.Server.TokenResult = tokenResult;
                phone.Server.UpdateVersion = version;
                phone.Start();
                Assert.True(PhoneDevice.WaitFor(() => !phone.App.IsRunning, 30000));
                Assert.Contains(phone.Messages, m => m.Contains("网络连接有问题") && m.Contains(code));
            }
        }
    }
}
