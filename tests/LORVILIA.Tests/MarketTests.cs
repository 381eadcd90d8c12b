using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LORVILIA.Code.view;
using LORVILIA.Code.view.market;
using LORVILIA.Code.view.stock;
using Microsoft.Phone;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>The market lists and the market ranking.</summary>
    public class MarketTests
    {
        /// <summary>The names of the table's fixed column, top to bottom.</summary>
        private static List<string> Names()
        {
            return Regex.Matches(PhoneDevice.Describe(), "TextBlock \"(.+)\" Yellow").Select(m => m.Groups[1].Value).ToList();
        }

        private static int Sent(Phone phone, string start)
        {
            lock (phone.Server.Requests) return phone.Server.Requests.Count(r => r.StartsWith(start));
        }

        [Fact]
        public void AMarketListShowsItsTableARowOpensItsDetailAndTheRecentListFollows()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                phone.Tap("最新浏览");
                phone.WaitForPage<StockListPage>();
                phone.WaitForScreen("#PageTitle \"最新浏览\"");
                PhoneDevice.Wait(500);
                Assert.Empty(Names());
                Assert.Equal(0, Sent(phone, "F_WP_DataListPage?type=auto"));

                phone.Tap("我的自选");
                phone.WaitForScreen("#PageTitle \"自 选 股\"");
                QuoteServer.Stock first = phone.Server.Stocks.First(s => s.Code == phone.Server.Watchlist(LORVILIA.Code.config.Config.TOKEN)[0]);
                string screen = phone.WaitForScreen(first.Code);
                Assert.Contains("\"" + first.Last.ToString("0.00") + "\" Red", screen);
                phone.Tap("Button#1");
                phone.WaitForPage<StockDetailPage>();
                phone.WaitForScreen("(" + first.Code + ")");

                PhoneDevice.Back();
                phone.WaitForPage<StockListPage>();
                phone.Tap("最新浏览");
                phone.WaitForScreen("#PageTitle \"最新浏览\"");
                phone.WaitForScreen(first.Name);
                Assert.Equal(new[] { first.Name }, Names());
            }
        }

        [Fact]
        public void TheListMenusLeadToTheOtherMarketsAndTheRanking()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                phone.Tap("大盘走势");
                phone.WaitForScreen(phone.Server.Stocks.First(s => s.Lists.Contains("dapan")).Name);
                phone.Tap("全球股市");
                phone.WaitForScreen(phone.Server.Stocks.First(s => s.Lists.Contains("global")).Name);
                phone.Tap("港股行情");
                phone.WaitForScreen(phone.Server.Stocks.First(s => s.Lists.Contains("hk")).Name);
                phone.Tap("AH股");
                phone.WaitForPage<MarketPage>();
                phone.WaitForScreen("\"港股AH股\" White");
                Assert.Contains("F_WP_SortStockDataListPage?StockType=13&", phone.Server.Requests.Last(r => r.StartsWith("F_WP_Sort")));
            }
        }

        [Fact]
        public void TheRankingSortsByTheTappedHeaderReversesOnASecondTapAndPages()
        {
            using (Phone phone = new Phone())
            {
                for (int i = 0; i < 45; i++)
                {
                    phone.Server.Stocks.Add(new QuoteServer.Stock
                    {
                        Code = (601000 + i) + ".sh", Name = "样本" + i, Lists = new[] { "1" }, Prev = 10, Open = 10, High = 12, Low = 9,
                        Last = 10 + (i % 7) * 0.1 - (i % 3) * 0.25, Volume = 1000 + i, Amount = 10000 + i
                    });
                }
                List<QuoteServer.Stock> market = phone.Server.Stocks.Where(s => s.Lists.Contains("1")).ToList();
                phone.WaitForPage<HomePage>();
                phone.Tap("市场排行");
                phone.WaitForPage<MarketPage>();
                phone.WaitForScreen("\"上证A股\" White");
                PhoneDevice.WaitFor(() => Names().Count == 40, 5000);
                Assert.Equal(market.OrderBy(s => s.Percent).Take(40).Select(s => s.Name), Names());
                Assert.Matches("\"涨幅\" White\\s+Image /Image/green.png\\n", PhoneDevice.Describe());

                // 上一页 on the first page sends nothing; 下一页 shows rows 41 on.
                int sent = Sent(phone, "F_WP_Sort");
                phone.Tap("上一页");
                PhoneDevice.Wait(300);
                Assert.Equal(sent, Sent(phone, "F_WP_Sort"));
                phone.Tap("下一页");
                phone.WaitForScreen(market.OrderBy(s => s.Percent).ElementAt(40).Name);
                Assert.Equal(market.Count - 40, Names().Count);

                // Header 最新价 (column 2): ascending with a green arrow, then descending with a red one.
                phone.Tap("Button#1");
                PhoneDevice.WaitFor(() => Names().FirstOrDefault() == market.OrderBy(s => s.Last).ElementAt(40).Name, 5000);
                Assert.Equal(market.OrderBy(s => s.Last).Skip(40).Select(s => s.Name), Names());
                string screen = PhoneDevice.Describe();
                Assert.Matches("\"最新价\" White\\s+Image /Image/green.png\\n", screen);
                Assert.Matches("\"涨幅\" White\\s+Image /Image/green.png \\(transparent\\)", screen);
                phone.Tap("Button#1");
                PhoneDevice.WaitFor(() => Names().FirstOrDefault() == market.OrderByDescending(s => s.Last).ElementAt(40).Name, 5000);
                Assert.Equal(market.OrderByDescending(s => s.Last).Skip(40).Select(s => s.Name), Names());
                Assert.Matches("\"最新价\" White\\s+Image /Image/red.png\\n", PhoneDevice.Describe());

                phone.Tap("上一页");
                PhoneDevice.WaitFor(() => Names().Count == 40, 5000);
                Assert.Equal(market.OrderByDescending(s => s.Last).Take(40).Select(s => s.Name), Names());

                // A row opens its detail page; the menu switches the market.
                phone.Tap("Button#6");
                phone.WaitForPage<StockDetailPage>();
                phone.WaitForScreen("(" + market.OrderByDescending(s => s.Last).First().Code + ")");
                PhoneDevice.Back();
                phone.WaitForPage<MarketPage>();
                phone.Tap("深证A股");
                phone.WaitForScreen("\"深证A股\" White");
                phone.WaitForScreen(phone.Server.Stocks.Where(s => s.Lists.Contains("3")).OrderBy(s => s.Percent).First().Name);
            }
        }
    }
}
