using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LORVILIA.Code.entity;
using LORVILIA.Code.view.ctrl;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>The minute and K-line tabs of the detail page: what they compute from the server's series.</summary>
    public class ChartTests
    {
        private static QuoteServer.Stock OpenTab(Phone phone, string code, string tab)
        {
            DetailTests.OpenDetail(phone, code);
            phone.WaitForScreen("#curPriceTextBlock");
            phone.Tap(tab);
            return phone.Server.Stocks.First(s => s.Code == code);
        }

        /// <summary>The control of type T that holds the named element on the screen.</summary>
        private static T Above<T>(string name) where T : class
        {
            DependencyObject e = (DependencyObject)PhoneDevice.Find(name);
            while (e != null && !(e is T)) e = ((FrameworkElement)e).Parent;
            return e as T;
        }

        private static ImageButton ImageOn(string canvas, string image)
        {
            return ((Canvas)PhoneDevice.Find(canvas)).Children.OfType<ImageButton>().First(b => b.ImageSource.ToString() == image);
        }

        private static string F(double v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }

        [Fact]
        public void TheMinuteCrosshairReadsTheTouchedMinuteAndItsNoticeMarkOpensThatMinutesNotices()
        {
            using (Phone phone = new Phone())
            {
                QuoteServer.Stock s = OpenTab(phone, "600519.sh", "分时");
                string screen = phone.WaitForScreen("Polyline 241 points Yellow");
                Assert.Contains("TextBlock \"" + F(s.Prev) + "\" White", screen);

                // The touch at x reads minute x * 241 / width; the box shows its time, price and
                // the volume-weighted average of the minutes up to it.
                Mline mline = Above<Mline>("MlineCanvas");
                double[] p = QuoteServer.Server.MinutePrices(s);
                int k = 100;
                double x = (k + 0.5) * mline.mline_Width / 241;
                PhoneDevice.Drag((UIElement)PhoneDevice.Find("MlineCanvas"), new Point(x, 50), new Point(x, 50));
                double sum = 0, volume = 0;
                for (int i = 0; i <= k; i++)
                {
                    sum += p[i] * QuoteServer.Server.MinuteVolume(s, i) / 100;
                    volume += QuoteServer.Server.MinuteVolume(s, i) / 100;
                }
                screen = PhoneDevice.Describe();
                Assert.Contains("#windowTime \"" + QuoteServer.Server.MinuteTimes()[k] + "\"", screen);
                Assert.Contains("#windowPrice \"" + F(p[k]) + "\"", screen);
                Assert.Contains("#windowAverage \"" + Math.Round(sum / volume, 3) + "\"", screen);
                Assert.Contains("#windowAmount \"" + QuoteServer.Server.MinuteVolume(s, k) + "手\"", screen);

                phone.Tap("infoWindow");
                Assert.DoesNotContain("#windowTime", PhoneDevice.Describe());

                PhoneDevice.Tap(ImageOn("MlineCanvas", "/Image/info.png"));
                phone.WaitForScreen(s.Name + "临时公告");
                Assert.Equal(4, ((Pivot)PhoneDevice.Find("ParentPivot")).SelectedIndex);
                Assert.Contains(phone.Server.Requests, r => r.StartsWith("F_MLHPInfoList") && r.Contains("time=1000"));
            }
        }

        [Fact]
        public void AnotherPriceReplyRedrawsTheMinuteChartFromTheEmptyPanel()
        {
            using (Phone phone = new Phone())
            {
                QuoteServer.Stock s = OpenTab(phone, "600000.sh", "分时");
                phone.WaitForScreen("Polyline 241 points Yellow");
                Canvas price = (Canvas)PhoneDevice.Find("MlineCanvas"), volume = (Canvas)PhoneDevice.Find("AmountCanvas");
                string[] scale = price.Children.OfType<TextBlock>().Select(t => t.Text).ToArray();
                s.Last = 8.40;
                s.High = 8.45;
                phone.Tap("刷新");
                Assert.True(PhoneDevice.WaitFor(() => !price.Children.OfType<TextBlock>().Any(t => t.Text == scale[1]), 10000));
                Assert.Equal(scale.Length, price.Children.OfType<TextBlock>().Count());
                Assert.Equal(2, price.Children.OfType<Polyline>().Count());
                Assert.Equal(241, volume.Children.OfType<Line>().Count(l => ((SolidColorBrush)l.Stroke).Color == Colors.Yellow));
            }
        }

        [Fact]
        public void TheKLineShowsTheLatestWindowWithItsScaleAndAveragesAndScrollsByFiveBars()
        {
            using (Phone phone = new Phone())
            {
                QuoteServer.Stock s = OpenTab(phone, "600519.sh", "K线");
                phone.WaitForScreen("#m5TextBlock \"M5:");
                Kline kline = Above<Kline>("KlineCanvas");
                List<double[]> bars = QuoteServer.Server.DailyBars(s, 100);
                int n = (int)kline.kline_Width / 12;
                Func<int, string> average = period => Math.Round(bars.Skip(bars.Count - period).Average(b => b[3]), 2).ToString(CultureInfo.InvariantCulture);
                string screen = PhoneDevice.Describe();
                Assert.Contains("#m5TextBlock \"M5:" + average(5) + "\"", screen);
                Assert.Contains("#m10TextBlock \"M10:" + average(10) + "\"", screen);
                Assert.Contains("#m20TextBlock \"M20:" + average(20) + "\"", screen);
                Assert.Contains("Polyline " + n + " points Magenta", screen);

                // The price scale spans the lows and highs of the bars shown, in five steps.
                Action<int> scaleOf = begin =>
                {
                    List<double[]> window = bars.Skip(begin).Take(n).ToList();
                    double min = window.Min(b => b[2]), max = window.Max(b => b[1]);
                    PhoneDevice.WaitFor(() => PhoneDevice.Describe().Contains("\"" + F(min) + "\" White at 0,"), 3000);
                    string shown = PhoneDevice.Describe();
                    for (int i = 0; i < 5; i++) Assert.Contains("TextBlock \"" + F(Math.Round(min + i * (max - min) / 4, 2)) + "\" White at 0,", shown);
                };
                scaleOf(bars.Count - n);
                PhoneDevice.Tap(ImageOn("KlineCanvas", "/Image/left.png"));
                scaleOf(bars.Count - n - 5);
                PhoneDevice.Tap(ImageOn("KlineCanvas", "/Image/right.png"));
                scaleOf(bars.Count - n);

                // The crosshair reads the touched bar.
                PhoneDevice.Drag((UIElement)PhoneDevice.Find("KlineCanvas"), new Point(12 * 3 + 1, 50), new Point(12 * 3 + 1, 50));
                double[] bar = bars[bars.Count - n + 3];
                screen = PhoneDevice.Describe();
                Assert.Contains("#windowClose \"" + F(bar[3]) + "\"", screen);
                Assert.Contains("#windowHigh \"" + F(bar[1]) + "\"", screen);

                PhoneDevice.Tap(ImageOn("KlineCanvas", "/Image/info.png"));
                phone.WaitForScreen(s.Name + "临时公告");
                Assert.Equal(4, ((Pivot)PhoneDevice.Find("ParentPivot")).SelectedIndex);
                Assert.Contains(phone.Server.Requests, r => r.StartsWith("F_KLHPInfoList") && r.Contains("&Ktype=3"));
            }
        }

        [Fact]
        public void TheLowerPanelCyclesThroughTheIndicatorsAndAPeriodIsFetched()
        {
            using (Phone phone = new Phone())
            {
                OpenTab(phone, "600519.sh", "K线");
                phone.WaitForScreen("#m5TextBlock \"M5:");
                foreach (string panel in new[] { "MACD", "KDJ", "RSI", "DMA", "DMI" })
                {
                    phone.Tap("VolumeCanvas");
                    phone.WaitForScreen("TextBlock \"" + panel + "\"");
                }
                phone.Tap("VolumeCanvas");
                PhoneDevice.Wait(200);
                Assert.DoesNotContain("TextBlock \"DMI\"", PhoneDevice.Describe());

                phone.Tap("KMineShowBtn");
                phone.WaitForScreen("\"六十分钟\"");
                phone.Tap("周线");
                phone.Tap("确定");
                phone.WaitForScreen("#KMineShowBtn \"周线\"");
                Assert.True(PhoneDevice.WaitFor(() => phone.Server.Requests.Any(r => r.StartsWith("F_WP_KlineDataPage") && r.Contains("Ktype=11")), 5000));
            }
        }
    }
}
