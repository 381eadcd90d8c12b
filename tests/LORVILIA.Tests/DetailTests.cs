using System;
using System.Linq;
using System.Windows;
using LORVILIA.Code.config;
using LORVILIA.Code.view;
using LORVILIA.Code.view.stock;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>The stock detail page and the watchlist.</summary>
    public class DetailTests
    {
        internal static StockDetailPage OpenDetail(Phone phone, string code)
        {
            phone.WaitForPage<HomePage>();
            PhoneDevice.Frame.Navigate(new Uri("/Code/view/stock/StockDetailPage.xaml?id=" + code, UriKind.Relative));
            return phone.WaitForPage<StockDetailPage>();
        }

        [Fact]
        public void TheQuoteTabShowsTheServersQuoteAndTheCodeJoinsTheRecentList()
        {
            using (Phone phone = new Phone())
            {
                OpenDetail(phone, "600519.sh");
                QuoteServer.Stock s = phone.Server.Stocks.First(x => x.Code == "600519.sh");
                phone.WaitForScreen("#curPriceTextBlock \"" + s.Last.ToString("0.00") + "\"");
                string screen = phone.WaitForScreen("#Close \"" + s.Prev.ToString("0.00") + "\"");
                Assert.Contains("\"+" + s.Percent.ToString("0.00") + "%\"", screen);
                Assert.Contains("\"贵州茅台(600519.sh)\"", screen);
                Assert.Contains("/Image/redUp.png", screen);
                Assert.Contains("600519.sh", Config.TOP_BROWSE_STOCK_LIST);
                phone.Tap("公告");
                phone.WaitForScreen("贵州茅台临时公告");
            }
        }

        [Fact]
        public void AnIndexLosesTheF10AndNoticeTabs()
        {
            using (Phone phone = new Phone())
            {
                StockDetailPage page = OpenDetail(phone, "HSI");
                phone.WaitForScreen("恒生指数(HSI)");
                Assert.Equal(3, ((Pivot)page.FindName("ParentPivot")).Items.Count);
            }
        }

        [Fact]
        public void AddingAndRemovingFromTheDetailPageChangesTheServersWatchlist()
        {
            using (Phone phone = new Phone())
            {
                OpenDetail(phone, "600036.sh");
                phone.WaitForScreen("加入自选");
                phone.Tap("加入自选");
                Assert.True(PhoneDevice.WaitFor(() => phone.Messages.Contains("添加自选股成功！"), 5000));
                Assert.Contains("600036.sh", phone.Server.Watchlist(Config.TOKEN));
                phone.WaitForScreen("删除自选");

                phone.Tap("删除自选");
                Assert.True(PhoneDevice.WaitFor(() => phone.Messages.Contains("删除自选股成功！"), 5000));
                Assert.DoesNotContain("600036.sh", phone.Server.Watchlist(Config.TOKEN));

                // Added elsewhere meanwhile: the server says it is already there.
                lock (phone.Server.Watchlist(Config.TOKEN)) phone.Server.Watchlist(Config.TOKEN).Add("600036.sh");
                phone.Tap("加入自选");
                Assert.True(PhoneDevice.WaitFor(() => phone.Messages.Contains("自选股已存在！"), 5000));
            }
        }

        [Fact]
        public void TheNewsF10AndNoticeListsOpenTheirTexts()
        {
            using (Phone phone = new Phone())
            {
                OpenDetail(phone, "600519.sh");
                QuoteServer.News news = phone.Server.NewsItems.First(n => n.Title.Contains("贵州茅台") || n.Type == "TYPE_161");
                phone.WaitForScreen(news.Title);
                phone.Tap(news.Title);
                phone.WaitForPage<LORVILIA.Code.view.info.InfoTextPage>();
                phone.WaitForScreen(news.Parts[0]);
                PhoneDevice.Back();

                foreach (string[] tab in new[] { new[] { "F10", "公司概况" }, new[] { "公告", "贵州茅台临时公告" } })
                {
                    phone.WaitForPage<StockDetailPage>();
                    phone.Tap(tab[0]);
                    phone.WaitForScreen(tab[1]);
                    phone.Tap(tab[1]);
                    phone.WaitForPage<LORVILIA.Code.view.info.InfoTextPage>();
                    phone.WaitForScreen("贵州茅台（600519.sh）" + tab[1] + "：最新价");
                    PhoneDevice.Back();
                }
            }
        }

        [Fact]
        public void EditingTheWatchlistDeletesOnlyTheMarkedStocks()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.WaitFor(() => Config.MYSTOCKARRAY != null, 10000);
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/stock/EditMyStockPage.xaml", UriKind.Relative));
                phone.WaitForPage<EditMyStockPage>();
                phone.WaitForScreen("腾讯控股");
                phone.Tap("自选股删除");
                Assert.Contains("请选择您要删除的自选股", phone.Messages);

                // Cancelled, the marks and their icons are cleared.
                phone.Tap("腾讯控股");
                phone.Answer = MessageBoxResult.Cancel;
                phone.Tap("自选股删除");
                Assert.DoesNotContain("/Image/delinfo.png", PhoneDevice.Describe());
                phone.Answer = MessageBoxResult.OK;

                phone.Tap("腾讯控股");
                phone.Tap("自选股删除");
                Assert.True(PhoneDevice.WaitFor(() => !phone.Server.Watchlist(Config.TOKEN).Contains("00700"), 5000));
                Assert.Contains("600000.sh", phone.Server.Watchlist(Config.TOKEN));
                Assert.Contains("是否删除选中自选股？", phone.Messages);
            }
        }
    }
}
