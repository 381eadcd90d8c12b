/*
 * Drives the app through its news screens with a Phone against its QuoteServer, then checks the
 * screen text, the server's request log, the message log and UserConfig's static lists after taps
 * and drags. The first test pages a column, refreshes it and stores it. The second pages inside an
 * article and swipes to its neighbours. The third adds, opens and deletes subscriptions and stores
 * an article and a column. It then starts a second Phone on the same storage directory to see all
 * three lists reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.view;
using LORVILIA.Code.view.info;
using Microsoft.Phone;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>The news centre, the article, and my favourites, subscriptions and columns.</summary>
    public class NewsTests
    {
        /// <summary>
        /// Drag end points: Bottom to Middle is an upward pull that loads the next page, and Middle
        /// to Bottom is a downward pull that goes back to the previous one.
        /// </summary>
        private static readonly Point Bottom = new Point(240, 600), Middle = new Point(240, 500);

        [Fact]
        public void TheNewsCentrePagesByPullingRefreshesAndStoresItsColumn()
        {
            using (Phone phone = new Phone())
            {
                for (int i = 0; i < 40; i++)
                {
                    // Forty extra TYPE_159 items, ids 9000 to 9039, give the column enough rows
                    // for a second page; the indexes read below, up to 51, need the column to hold
                    // at least 52 items.
                    phone.Server.NewsItems.Add(new QuoteServer.News { Id = (9000 + i).ToString(), Type = "TYPE_159", Date = "2012-07-01 09:00", Title = "补充资讯" + i, Parts = new[] { "补充正文" + i } });
                }
                List<QuoteServer.News> column = phone.Server.NewsItems.Where(n => n.Type == "TYPE_159").ToList();
                phone.WaitForPage<HomePage>();
                phone.Tap("资讯中心");
                phone.WaitForPage<InfoCentrePage>();
                // Index 39 is on the first page and index 40 is not, so a page holds 40 rows.
                phone.WaitForScreen(column[39].Title);
                Assert.DoesNotContain(column[40].Title, PhoneDevice.Describe());

                // Pulling up replaces the page: index 51 appears and column[0] is gone.
                PhoneDevice.Drag(null, Bottom, Middle);
                phone.WaitForScreen(column[51].Title);
                // Describe quotes each text, as the #PageTitle checks show, so the closing quote
                // lets column[0]'s title match only as a whole text and not as the start of a
                // longer title.
                Assert.DoesNotContain(column[0].Title + "\"", PhoneDevice.Describe());
                PhoneDevice.Drag(null, Middle, Bottom);
                phone.WaitForScreen(column[0].Title + "\"");

                // Counting before the tap lets the wait require exactly one new list request for
                // this column.
                int sent = phone.Server.Requests.Count(r => r.StartsWith("F_InfoListPage?InfoType=TYPE_159"));
                phone.Tap("刷新");
                Assert.True(PhoneDevice.WaitFor(() => phone.Server.Requests.Count(r => r.StartsWith("F_InfoListPage?InfoType=TYPE_159")) == sent + 1, 5000));
                phone.Tap("栏目收藏");
                Assert.Contains("收藏成功！", phone.Messages);
                // A stored column is its name and its page URI joined by '#'; the first column has
                // type=0.
                Assert.Contains("要闻#/Code/view/info/InfoCentrePage.xaml?type=0", UserConfig.COLUMNLIST);

                // Another column loads when its item is shown; a tap opens the article.
                phone.Tap("港股");
                // TYPE_165 is the type the 港股 pivot loads, so its first item must appear once the
                // pivot is shown.
                QuoteServer.News hk = phone.Server.NewsItems.First(n => n.Type == "TYPE_165");
                phone.WaitForScreen(hk.Title);
                phone.Tap(hk.Title);
                phone.WaitForPage<InfoTextPage>();
                phone.WaitForScreen(hk.Parts[0]);
            }
        }

        [Fact]
        public void AnArticleAppendsItsNextPartWhenPulledAndSwipesThroughItsList()
        {
            using (Phone phone = new Phone())
            {
                List<QuoteServer.News> column = phone.Server.NewsItems.Where(n => n.Type == "TYPE_159").ToList();
                // The test needs an article with more than one part that is not last in its
                // column, because column[at + 1] is read below.
                QuoteServer.News parted = column.First(n => n.Parts.Length > 1);
                int at = column.IndexOf(parted);
                phone.WaitForPage<HomePage>();
                phone.Tap("资讯中心");
                phone.WaitForPage<InfoCentrePage>();
                phone.WaitForScreen(parted.Title);
                phone.Tap(parted.Title);
                phone.WaitForPage<InfoTextPage>();
                phone.WaitForScreen(parted.Parts[0]);
                // Opening the article loads only its first part.
                Assert.DoesNotContain(parted.Parts[1], PhoneDevice.Describe());

                PhoneDevice.Drag(null, Bottom, Middle);
                // Pulling up appends the second part to the same text, so both parts show joined.
                phone.WaitForScreen(parted.Parts[0] + parted.Parts[1]);

                // A right-to-left swipe opens the next article of the list and replaces the text;
                // the swipe back returns to this article.
                PhoneDevice.Drag(null, new Point(400, 300), new Point(100, 300));
                phone.WaitForScreen("#PageTitle \"" + column[at + 1].Title + "\"");
                Assert.DoesNotContain(parted.Parts[0], PhoneDevice.Describe());
                PhoneDevice.Drag(null, new Point(100, 300), new Point(400, 300));
                phone.WaitForScreen("#PageTitle \"" + parted.Title + "\"");
            }
        }

        [Fact]
        public void FavouritesSubscriptionsAndColumnsAreKeptOpenTheirTargetsAndAreDeletedWhenMarked()
        {
            // Both Phone instances share this directory, which is what lets the second run read
            // what the first one stored.
            string storage = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lorvilia-tests-" + Guid.NewGuid().ToString("N"));
            using (Phone phone = new Phone(storage: storage))
            {
                phone.WaitForPage<HomePage>();
                phone.Tap("我的资讯");
                phone.WaitForPage<MyFavoritePage>();
                phone.Tap("订阅");
                // Tapping 订阅#2 with the box still empty only raises the empty-input message.
                phone.Tap("订阅#2");
                Assert.Contains("输入不能为空", phone.Messages);
                // The repeated 银行 is refused with a message, leaving two keywords; empty entries
                // are filtered out because the list may hold them.
                foreach (string key in new[] { "银行", "港股", "银行" })
                {
                    PhoneDevice.Type((TextBox)PhoneDevice.Find("SubscribeAddText"), key);
                    phone.Tap("订阅#2");
                }
                Assert.Contains("订阅信息已存在，请确认！", phone.Messages);
                phone.WaitForScreen("港股");
                Assert.Equal(new[] { "银行", "港股" }, UserConfig.SUBSCRIBELIST.Where(s => s != ""));

                // A keyword opens the matching news.
                phone.Tap("银行#2");
                phone.WaitForPage<InfoListPage>();
                phone.WaitForScreen(phone.Server.NewsItems.First(n => n.Title.Contains("银行")).Title);
                PhoneDevice.Back();
                phone.WaitForPage<MyFavoritePage>();

                // 编辑订阅 marks a keyword; pressed again it deletes the marked ones.
                phone.Tap("订阅");
                // The first press enters marking mode, the tap on 港股 marks it, and the second
                // press deletes it.
                phone.Tap("编辑订阅");
                phone.WaitForScreen("港股");
                phone.Tap("港股");
                phone.Tap("编辑订阅");
                Assert.Equal(new[] { "银行" }, UserConfig.SUBSCRIBELIST.Where(s => s != ""));

                // A stored article and a stored column open from their tabs.
                QuoteServer.News n = phone.Server.NewsItems.First(x => x.Id == "1004");
                // Opening article 1004 and then the column page stores one favourite article and
                // the 港股 column.
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/InfoTextPage.xaml?id=1004&type=" + n.Type, UriKind.Relative));
                phone.WaitForPage<InfoTextPage>();
                phone.WaitForScreen(n.Parts[0]);
                phone.Tap("收藏");
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/InfoCentrePage.xaml", UriKind.Relative));
                phone.WaitForPage<InfoCentrePage>();
                phone.Tap("港股");
                phone.Tap("栏目收藏");
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/MyFavoritePage.xaml", UriKind.Relative));
                phone.WaitForPage<MyFavoritePage>();
                phone.WaitForScreen(n.Title);
                phone.Tap(n.Title);
                phone.WaitForPage<InfoTextPage>();
                phone.WaitForScreen(n.Parts[0]);
                PhoneDevice.Back();
                phone.WaitForPage<MyFavoritePage>();
                phone.Tap("栏目");
                // The closing quote matches 港股 as a whole text on the columns tab.
                phone.WaitForScreen("港股\"");
                phone.Tap("港股");
                phone.WaitForPage<InfoCentrePage>();
                // The stored URI carries type=6, so the column page opens with pivot 6 selected.
                phone.WaitForScreen("#newsPivot selected 6");

                // A stored column that no longer exists opens the first one.
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/InfoCentrePage.xaml?type=" + Config.INFO_COLUMN.newsColumn.Count, UriKind.Relative));
                phone.WaitForScreen("#newsPivot selected 0");
                phone.WaitForPage<InfoCentrePage>();
            }

            // All of it is kept across a restart.
            using (Phone phone = new Phone(start: false, storage: storage))
            {
                // Passing start: false lets the same storage root be set before Start builds the
                // app, which then reloads the lists from it.
                phone.Start();
                phone.WaitForPage<HomePage>();
                Assert.Equal(new[] { "银行" }, UserConfig.SUBSCRIBELIST.Where(s => s != ""));
                Assert.Equal(new[] { "港股#/Code/view/info/InfoCentrePage.xaml?type=6" }, UserConfig.COLUMNLIST.Where(s => s != ""));
                // Exactly one favourite begins with that text, the one stored in the first run.
                Assert.Single(UserConfig.FAVORLIST, s => s.StartsWith("大宗商品价格回落"));
            }
        }
    }
}
