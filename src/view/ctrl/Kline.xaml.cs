/*
 * Draws a stock chart control with two areas: an upper canvas of candlesticks with 5, 10 and 20
 * moving-average lines and a price axis, and a lower canvas that shows volume or one of five
 * indicators. Show dims the page and starts a KlineServer request. The BackKlineData callback
 * stores the bars, places the visible window on the newest ones and posts DrawKline to the
 * dispatcher, which runs CalcScales before the draw methods that read its levels, volume maximum
 * and averages. The fields beginFlag and DRAW_DAYDATA_NUM define the visible window and are shared
 * by every draw method and the crosshair. Arrow buttons shift that window by five bars, a tap on
 * the lower canvas cycles the indicator, and presses or drags on the upper canvas move a crosshair
 * with a detail box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using LORVILIA.Code.entity;
using LORVILIA.Code.util.tools;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.config;
using LORVILIA.Code.util;
using System.Windows.Media.Imaging;
using LORVILIA.Code.view.stock;
using LORVILIA.Code.view;
using System.Windows.Threading;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Kline : UserControl
    {
        /// <summary>
        /// Stock identifier sent with the server request and passed to the notice page when an info
        /// marker is tapped.
        /// </summary>
        private String stockID;
        /// <summary>
        /// Size of the upper candle area in pixels. It sets both the price-to-y mapping and how
        /// many bars fit across.
        /// </summary>
        public double kline_Width;
        public double kline_Height;
        /// <summary>
        /// Size of the lower volume and indicator area, fixed in the constructor.
        /// </summary>
        private double volume_Width;
        private double volume_Height;
        /// <summary>
        /// Horizontal offset for the grid lines, also used as the frame corner radius; the
        /// constructor sets it to 0.
        /// </summary>
        private double PVLeft = 0;

        private Line klineYB;
        private Line volumeYB;

        /// <summary>
        /// Five evenly spaced price levels for the visible window, lowest at index 0 and highest at
        /// index 4. Every price-to-y conversion on the upper canvas treats scalesArray[4] as the
        /// top edge and scalesArray[0] as the bottom edge.
        /// </summary>
        private double[] scalesArray = new double[5];

        /// <summary>
        /// Moving-average curves of period 5, 10 and 20. BackKlineData recreates them on each data
        /// load and CalcScales fills them; their SMMA arrays feed DrawAverageLine and PaintTitle.
        /// </summary>
        private SMMACurve smmacurve5 = null;
        private SMMACurve smmacurve10 = null;
        private SMMACurve smmacurve20 = null;

        /// <summary>
        /// Decimal places used to round prices and indicator labels, and the number of digits
        /// AddPiovt pads to.
        /// </summary>
        public int bit = 2;

        /// <summary>
        /// All bars from the last server response. The chart shows a window of them starting at
        /// beginFlag, and PaintTitle falls back to the last element.
        /// </summary>
        public List<DayData> dayDatas;

        private KlineServer klineServer = null;

        private KlineData klineData = null;

        /// <summary>
        /// Label drawn at the top of the volume panel, built by CalcScales from localMaxVolume.
        /// </summary>
        private String scaleVolume = "0";
        private double maxVolume = 0;

        private double maxPrice = 0;

        private double minPrice = 0;

        /// <summary>
        /// Index in dayDatas of the leftmost visible bar. BackKlineData sets it so the newest bars
        /// fill the screen, and the arrow buttons move it in steps of five.
        /// </summary>
        private int beginFlag = 0;

        /// <summary>
        /// Number of bars that fit across the upper canvas. BackKlineData computes it from
        /// kline_Width and the slot of twice KLINE_WIDTH that each bar takes.
        /// </summary>
        private int DRAW_DAYDATA_NUM;

        /// <summary>
        /// Body width of one candle or volume bar in pixels. Each bar occupies a slot twice this
        /// wide, so 6 gives a 12-pixel step with a 6-pixel gap.
        /// </summary>
        private int KLINE_WIDTH = 6;

        /// <summary>
        /// Selects what DrawVolumeAndIndex draws: 0 volume, 1 MACD, 2 KDJ, 3 RSI, 4 DMA, 5 DMI. A
        /// tap on the lower canvas advances it and wraps after 5.
        /// </summary>
        private int IdxNO = 0;

        /// <summary>
        /// The cast runs when the control is constructed. If Config.PAGEINDEX is a non-null page of
        /// another type, the cast throws and creation fails.
        /// </summary>
        PageInterface thisPage = (PageInterface)Config.PAGEINDEX;

        /// <summary>
        /// Last pointer X seen. SetOnMoseMove compares each new position against it to decide
        /// whether to redraw the crosshair.
        /// </summary>
        private double lastX = 0;
        private double lastY = 0;

        /// <summary>
        /// Crosshair lines: a horizontal and a vertical line on the upper canvas, plus zbYB, a
        /// vertical line on the lower canvas at the same x. They are created once and then
        /// repositioned, which is why DrawYB removes them before adding them again.
        /// </summary>
        private Line klineHorizontalYB;
        private Line klineVerticalYB;
        private Line zbYB;
        /// <summary>
        /// Frame and grid elements that PaintMainPanel builds once. The draw methods add them back
        /// after each Children.Clear.
        /// </summary>
        private Rectangle volumeRect;
        private Line horizenVline;
        private Rectangle klineRect;
        private Line[] scaleLine;

        /// <summary>
        /// Chart period from the last Show call. It is forwarded to AlertNotice together with the
        /// tapped bar's time.
        /// </summary>
        private string kLineType;

        /// <summary>
        /// Largest volume among the visible bars, recomputed by CalcScales. DrawVolume scales bar
        /// heights by it and draws nothing while it is 0.
        /// </summary>
        private double localMaxVolume = 0;

        /// <summary>
        /// Stores the stock, sizes the grid to the given width and height, creates the reusable
        /// crosshair lines and connects the input handlers and the server callback.
        /// </summary>
        public Kline(String stockID, double width, double height)
        {
            InitializeComponent();
            this.stockID = stockID;
            PVLeft = 0;
            KLINE_WIDTH = 6;
            KlineGrid.Height = height;
            KlineGrid.Width = width;
            this.klineHorizontalYB = new Line();
            this.klineVerticalYB = new Line();
            this.zbYB = new Line();
            this.kline_Width = KlineGrid.Width;
            // The upper area gets 5/9 of the height and the lower area 4/9 minus 110 pixels; a
            // height of 900 gives 500 and 290. Both areas span the full width.
            this.kline_Height = height * 5 / 9;
            this.volume_Width = KlineGrid.Width;
            this.volume_Height = height * 4 / 9 - 110;
            // Pressing and dragging on the upper canvas drive the crosshair. Pressing on the lower
            // canvas switches the indicator.
            KlineCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(KlineCanvas_MouseLeftButtonDown);
            KlineCanvas.MouseMove += new MouseEventHandler(KlineCanvas_MouseMove);
            VolumeCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(VolumeCanvas_MouseLeftButtonDown);
            // KlineServer calls BackKlineData with each result, so all drawing after a request
            // starts from that callback.
            this.klineServer = new KlineServer(new KlineServer.BackFun(BackKlineData));
        }

        /// <summary>
        /// Handles a server result. The page is un-dimmed and the popup closed before any
        /// validation, so a null or empty result still ends the loading state that Show set. Valid
        /// data replaces dayDatas, places the window on the newest bars, resets the moving-average
        /// curves and queues a full redraw.
        /// </summary>
        private void BackKlineData(KlineData klineData)
        {
            // The page changes are queued on the UI dispatcher instead of being applied inline in
            // the callback.
            Deployment.Current
                  .Dispatcher
                  .BeginInvoke(new Action(() =>
                  {
                      Config.PAGEINDEX.Opacity = 1;
                      Config.popup.IsOpen = false;
                  }));

            if (klineData == null)
            {
                return;
            }

            if (klineData.dayDatas == null || klineData.dayDatas.Count == 0)
            {
                return;
            }

            this.dayDatas = klineData.dayDatas;

            // If any of the three strings fails to parse, all three are reset to 0 together
            // instead of mixing old and new values.
            try
            {
                this.maxVolume = double.Parse(klineData.maxVolume);
                this.maxPrice = double.Parse(klineData.maxPrice);
                this.minPrice = double.Parse(klineData.minPrice);
            }
            catch
            {
                this.maxVolume = 0;
                this.maxPrice = 0;
                this.minPrice = 0;
            }
            this.klineData = klineData;

            // The cast applies to kline_Width alone, and then integer division follows. A width of
            // 480 gives 480 / 12 = 40 bars.
            DRAW_DAYDATA_NUM = (int)kline_Width / (KLINE_WIDTH * 2);

            // Starts on the newest bars. With 100 bars and room for 40, beginFlag becomes 60 and
            // bars 60 to 99 are shown. With fewer bars than room, drawing starts at 0.
            if (dayDatas.Count > DRAW_DAYDATA_NUM)
            {
                this.beginFlag = dayDatas.Count - DRAW_DAYDATA_NUM;
            }
            else
            {
                this.beginFlag = 0;
            }

            // New curves are created on every load so that CalcScales fills them from the current
            // dayDatas. CalcScales and PaintTitle dereference them, so a draw must not run before
            // this point.
            smmacurve5 = new SMMACurve(5);
            smmacurve10 = new SMMACurve(10);
            smmacurve20 = new SMMACurve(20);

            // The redraw is queued only after all state above is set, so DrawKline sees the new
            // window and curves.
            Deployment.Current
                  .Dispatcher
                  .BeginInvoke(new Action(() =>
                  {
                      DrawKline();
                  }));

        }

        /// <summary>
        /// Builds the white axis lines and then the static frame and grid. PaintMainPanel must run
        /// before the first DrawKline, because DrawCandle and DrawVolumeAndIndex re-add klineRect,
        /// scaleLine, volumeRect and horizenVline.
        /// </summary>
        private void Kline_Loaded(object sender, RoutedEventArgs e)
        {
            this.klineYB = new Line();
            this.klineYB.Y1 = 0;
            this.klineYB.Y2 = kline_Height;
            this.klineYB.Stroke = new SolidColorBrush(Colors.White);
            this.klineYB.StrokeThickness = 1;

            this.volumeYB = new Line();
            this.volumeYB.Y1 = 0;
            this.volumeYB.Y2 = volume_Height;
            this.volumeYB.Stroke = new SolidColorBrush(Colors.White);
            this.volumeYB.StrokeThickness = 1;
            PaintMainPanel();
        }

        /// <summary>
        /// Creates the frame rectangles and grid lines once. The upper grid has three horizontal
        /// lines at 1/4, 2/4 and 3/4 of kline_Height, which is 125, 250 and 375 for a height of
        /// 500; they line up with scalesArray[3], [2] and [1]. The lower area gets one line at its
        /// middle, which MACD uses as its zero line.
        /// </summary>
        private void PaintMainPanel()
        {
            this.klineRect = new Rectangle();
            this.klineRect.RadiusX = PVLeft;
            this.klineRect.RadiusY = 0;
            this.klineRect.Width = kline_Width;
            this.klineRect.Height = kline_Height;
            this.klineRect.Stroke = new SolidColorBrush(Colors.White);
            KlineCanvas.Children.Add(klineRect);

            scaleLine = new Line[3];
            for (int i = 0; i < scaleLine.Length; i++)
            {
                scaleLine[i] = new Line();
                scaleLine[i].X1 = PVLeft;
                scaleLine[i].X2 = PVLeft + kline_Width;
                // Line i sits at (i + 1) / 4 of the height, because scaleLine.Length + 1 is 4.
                scaleLine[i].Y1 = scaleLine[i].Y2 = ((double)(i + 1) * kline_Height / (double)(scaleLine.Length + 1));
                scaleLine[i].Stroke = new SolidColorBrush(Colors.Gray);
                // The integer division 3 / 2 picks i = 1, so the middle line stays opaque and the
                // outer two are drawn at half opacity.
                if (i != (scaleLine.Length) / 2)
                {
                    scaleLine[i].Opacity = 0.5;
                }
                KlineCanvas.Children.Add(scaleLine[i]);
            }
            this.volumeRect = new Rectangle();
            this.volumeRect.RadiusX = PVLeft;
            this.volumeRect.RadiusY = 0;
            this.volumeRect.Width = volume_Width;
            this.volumeRect.Height = volume_Height;
            this.volumeRect.Stroke = new SolidColorBrush(Colors.White);

            VolumeCanvas.Children.Add(volumeRect);

            this.horizenVline = new Line();
            this.horizenVline.X1 = 0;
            this.horizenVline.X2 = volume_Width;
            this.horizenVline.Y1 = this.horizenVline.Y2 = (volume_Height) / 2;
            this.horizenVline.Stroke = new SolidColorBrush(Colors.Gray);
            VolumeCanvas.Children.Add(horizenVline);
        }

        /// <summary>
        /// Stores the period, dims the page and opens the shared popup while loading, then starts
        /// the KlineServer request. BackKlineData reverses the dimming when the result arrives.
        /// </summary>
        public void Show(string klineType)
        {
            this.kLineType = klineType;
            Deployment.Current
                  .Dispatcher
                  .BeginInvoke(new Action(() =>
                  {
                      Config.PAGEINDEX.Opacity = 0.5;
                      Config.popup.IsOpen = true;
                  }));
            this.klineServer.Run(stockID, klineType, "100");
        }

        /// <summary>
        /// Full redraw in a fixed order. CalcScales runs first because the later steps read
        /// scalesArray, localMaxVolume and the SMMA arrays. DrawCandle clears the upper canvas, so
        /// the average lines are added after it and sit on top. The titles show the last bar's
        /// averages.
        /// </summary>
        private void DrawKline()
        {
            this.CalcScales();
            DrawCandle();
            DrawVolumeAndIndex();
            DrawAverageLine();
            PaintTitle(dayDatas.Count - 1);
            if (KlineCanvas.Children.Contains(InfoWindow))
            {
                KlineCanvas.Children.Remove(InfoWindow);
                KlineCanvas.Children.Add(InfoWindow);
            }
        }

        /// <summary>
        /// Finds the price range and the largest volume over the visible window from begin up to
        /// endScale, splits the range into five levels and builds the volume label. It also
        /// refreshes the moving averages.
        /// </summary>
        private void CalcScales()
        {

            double max = 0;
            double min = 0;
            this.localMaxVolume = 0;
            int endScale = 0;
            if (this.dayDatas == null)
            {
                return;
            }

            // Window bounds: begin is beginFlag, and endScale is beginFlag plus DRAW_DAYDATA_NUM,
            // capped at dayDatas.Count. With 100 bars, room for 40 and beginFlag 62, the window
            // covers bars 62 to 99 and endScale is 100.
            int begin;
            if (beginFlag == 0)
            {
                begin = 0;
                if (DRAW_DAYDATA_NUM > dayDatas.Count)
                {
                    endScale = dayDatas.Count;
                }
                else
                {
                    endScale = DRAW_DAYDATA_NUM;
                }
            }
            else
            {
                begin = beginFlag;
                if (beginFlag + DRAW_DAYDATA_NUM > dayDatas.Count)
                {
                    endScale = dayDatas.Count;
                }
                else
                {
                    endScale = beginFlag + DRAW_DAYDATA_NUM;
                }
            }
            // min starts from the low of the last visible bar and max starts from 0. Lows of 0 or
            // below are never taken as the new minimum.
            min = double.Parse(dayDatas.ElementAt(endScale - 1).lowPrice.name);

            for (int i = begin; i < endScale; i++)
            {
                if (double.Parse(dayDatas.ElementAt(i).highPrice.name) > max)
                {
                    max = double.Parse(dayDatas.ElementAt(i).highPrice.name);
                }
                if ((double.Parse(dayDatas.ElementAt(i).lowPrice.name) < min && double.Parse(dayDatas.ElementAt(i).lowPrice.name) > 0))
                {
                    min = double.Parse(dayDatas.ElementAt(i).lowPrice.name);
                }

                if (double.Parse(dayDatas.ElementAt(i).volume.name) > this.localMaxVolume)
                {
                    this.localMaxVolume = double.Parse(dayDatas.ElementAt(i).volume.name);
                }
            }

            // Five evenly spaced levels from min to max: min 10 and max 14 give 10, 11, 12, 13 and
            // 14.
            for (int i = 0; i < scalesArray.Length; i++)
            {
                scalesArray[i] = min + i * ((max - min) / (scalesArray.Length - 1));
            }

            // Volume label rules. From 100,000 up to 100,000,000 the value is divided by 10,000
            // and gets the 万手 suffix, so 2,345,678 becomes 234.57万手. From 100,000,000 up it is
            // divided by 100,000,000 and gets 亿手. Smaller values are shown whole with 手.
            if (localMaxVolume >= 100000 && localMaxVolume < 100000000)
            {
                scaleVolume = Math.Round(localMaxVolume / 10000, 2) + "万手";
            }
            else if (localMaxVolume >= 100000000)
            {
                scaleVolume = Math.Round(localMaxVolume / 100000000, 2) + "亿手";
            }
            else
            {
                scaleVolume = localMaxVolume + "手";
            }

            // The curves receive the close of every bar, not just the visible window.
            // DrawAverageLine then reads them at the window's absolute indices.
            smmacurve5.Count = smmacurve10.Count = smmacurve20.Count = dayDatas.Count;

            for (int i = 0; i < dayDatas.Count; i++)
            {
                smmacurve5.Price[i] = double.Parse(dayDatas[i].closePrice.name);
                smmacurve10.Price[i] = double.Parse(dayDatas[i].closePrice.name);
                smmacurve20.Price[i] = double.Parse(dayDatas[i].closePrice.name);
            }
            smmacurve5.ccMathMA(false);
            smmacurve10.ccMathMA(false);
            smmacurve20.ccMathMA(false);
        }

        /// <summary>
        /// Rebuilds the upper canvas. Clearing it also drops any crosshair and info window. The
        /// frame and grid are re-added, then one candle is drawn per visible bar from left to right
        /// in 12-pixel steps, followed by the price labels and the paging buttons.
        /// </summary>
        private void DrawCandle()
        {

            KlineCanvas.Children.Clear();

            KlineCanvas.Children.Add(klineRect);
            for (int i = 0; i < scaleLine.Length; i++)
            {
                KlineCanvas.Children.Add(scaleLine[i]);
            }
            // Number of visible bars: the full DRAW_DAYDATA_NUM while bars remain beyond the
            // window, otherwise the remainder. With 100 bars and room for 40, beginFlag 60 gives
            // 40 (100 is not greater than 100), and beginFlag 62 gives 38.
            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            double x = 0;

            // Axis labels for the five levels, each rounded to bit places and padded by AddPiovt,
            // so 12.5 reads 12.50.
            TextBlock textBlock1 = new TextBlock();
            String d1 = Math.Round(scalesArray[0], bit) + "";
            this.AddPiovt(ref d1);
            textBlock1.Text = d1;
            TextBlock textBlock2 = new TextBlock();
            String d2 = Math.Round(scalesArray[1], bit) + "";
            this.AddPiovt(ref d2);
            textBlock2.Text = d2;
            TextBlock textBlock3 = new TextBlock();
            String d3 = Math.Round(scalesArray[2], bit) + "";
            this.AddPiovt(ref d3);
            textBlock3.Text = d3;
            TextBlock textBlock4 = new TextBlock();
            String d4 = Math.Round(scalesArray[3], bit) + "";
            this.AddPiovt(ref d4);
            textBlock4.Text = d4;
            TextBlock textBlock5 = new TextBlock();
            String d5 = Math.Round(scalesArray[4], bit) + "";
            this.AddPiovt(ref d5);
            textBlock5.Text = d5;

            textBlock5.Foreground = new SolidColorBrush(Colors.White);
            textBlock2.Foreground = new SolidColorBrush(Colors.White);
            textBlock3.Foreground = new SolidColorBrush(Colors.White);
            textBlock4.Foreground = new SolidColorBrush(Colors.White);
            textBlock1.Foreground = new SolidColorBrush(Colors.White);
            for (int i = 0; i < endScale; i++)
            {

                double open = double.Parse(dayDatas[i + beginFlag].openPrice.name);
                double close = double.Parse(dayDatas[i + beginFlag].closePrice.name);
                double high = double.Parse(dayDatas[i + beginFlag].highPrice.name);
                double low = double.Parse(dayDatas[i + beginFlag].lowPrice.name);

                SolidColorBrush sb;

                // Colour rule: close above open is red, close equal to open is white, and close
                // below open uses the colour from ARGB.getColor below.
                if (close > open)
                {
                    sb = new SolidColorBrush(Colors.Red);
                }
                else if (close == open)
                {
                    sb = new SolidColorBrush(Colors.White);
                }
                else
                {
                    sb = ARGB.getColor("FF21F510");
                }

                Rectangle entityR = new Rectangle();
                entityR.Stroke = sb;
                entityR.StrokeThickness = 1;

                entityR.Width = KLINE_WIDTH;
                double entity_Y;
                // Rising or flat candle: a hollow body whose top is at the close, with y =
                // kline_Height * (top level - price) / (top level - bottom level). With height 500
                // and levels 10 to 14, open 11 and close 13 give a body starting at y 125 with
                // height 250. A flat candle gets a 1-pixel body. The wicks are drawn as two
                // separate lines above and below the body, so they do not cross the hollow
                // interior.
                if (close >= open)
                {
                    entity_Y = kline_Height * (scalesArray[4] - close) / (scalesArray[4] - scalesArray[0]);
                    if (close > open)
                    {
                        entityR.Height = kline_Height * (close - open) / (scalesArray[4] - scalesArray[0]);
                    }
                    else
                    {
                        entityR.Height = 1;
                    }
                    Line kclineTop = new Line();
                    kclineTop.Stroke = sb;
                    kclineTop.X1 = kclineTop.X2 = x + (double)KLINE_WIDTH / 2;
                    kclineTop.Y1 = kline_Height * (scalesArray[4] - high) / (scalesArray[4] - scalesArray[0]);
                    kclineTop.Y2 = entity_Y;
                    KlineCanvas.Children.Add(kclineTop);

                    Line kclineBottom = new Line();
                    kclineBottom.Stroke = sb;
                    kclineBottom.X1 = kclineBottom.X2 = x + (double)KLINE_WIDTH / 2;
                    kclineBottom.Y1 = entity_Y + entityR.Height;
                    kclineBottom.Y2 = kline_Height * (scalesArray[4] - low) / (scalesArray[4] - scalesArray[0]);
                    KlineCanvas.Children.Add(kclineBottom);
                }
                else
                {
                    // Falling candle: a filled body from open down to close. A single line from
                    // high to low is enough here, because it is added before the body and the body
                    // covers its middle part.
                    entityR.Fill = sb;
                    entity_Y = kline_Height * (scalesArray[4] - open) / (scalesArray[4] - scalesArray[0]);
                    entityR.Height = kline_Height * (open - close) / (scalesArray[4] - scalesArray[0]);

                    Line kcline = new Line();
                    kcline.Stroke = sb;
                    kcline.X1 = kcline.X2 = x + (double)KLINE_WIDTH / 2;
                    kcline.Y1 = kline_Height * (scalesArray[4] - high) / (scalesArray[4] - scalesArray[0]);
                    kcline.Y2 = kline_Height * (scalesArray[4] - low) / (scalesArray[4] - scalesArray[0]);
                    KlineCanvas.Children.Add(kcline);
                }
                Canvas.SetLeft(entityR, x);
                Canvas.SetTop(entityR, entity_Y);
                KlineCanvas.Children.Add(entityR);

                // Bars flagged "1" get an info button at the top of their column. Its Tag holds
                // the bar's time string, which btn_Info_Click passes on.
                if (dayDatas[i + beginFlag].infoFlag.name.Equals("1"))
                {
                    ImageButton imgbtn = new ImageButton();
                    imgbtn.ImageSource = new BitmapImage(new Uri("/Image/info.png", UriKind.Relative));
                    imgbtn.Height = 27;
                    imgbtn.Click += new RoutedEventHandler(btn_Info_Click);
                    imgbtn.Tag = dayDatas[i + beginFlag].time.name;
                    KlineCanvas.Children.Add(imgbtn);
                    Canvas.SetLeft(imgbtn, x);
                    Canvas.SetTop(imgbtn, 0);
                }
                // Moves to the next slot: the body is KLINE_WIDTH wide and the slot is twice that,
                // which leaves an equal gap.
                x = x + KLINE_WIDTH * 2;
            }
            // Labels go at the top, 12 pixels above each of the three grid lines, and near the
            // bottom. This matches level 4 at y 0 down to level 0 at the bottom edge.
            textBlock5.SetValue(Canvas.LeftProperty, 0.0);
            textBlock5.SetValue(Canvas.TopProperty, 0.0);
            KlineCanvas.Children.Add(textBlock5);

            textBlock4.SetValue(Canvas.LeftProperty, 0.0);
            textBlock4.SetValue(Canvas.TopProperty, kline_Height / (double)4 - 12);
            KlineCanvas.Children.Add(textBlock2);

            textBlock3.SetValue(Canvas.LeftProperty, 0.0);
            textBlock3.SetValue(Canvas.TopProperty, kline_Height * 2 / (double)4 - 12);
            KlineCanvas.Children.Add(textBlock3);

            textBlock2.SetValue(Canvas.LeftProperty, 0.0);
            textBlock2.SetValue(Canvas.TopProperty, kline_Height * 3 / (double)4 - 12);
            KlineCanvas.Children.Add(textBlock4);

            textBlock1.SetValue(Canvas.LeftProperty, 0.0);
            textBlock1.SetValue(Canvas.TopProperty, kline_Height - 25);
            KlineCanvas.Children.Add(textBlock1);

            // Paging buttons sit in the bottom-right corner: the right arrow at kline_Width - 40
            // and the left arrow at kline_Width - 100. KlineCanvas_MouseLeftButtonDown ignores
            // presses in that 100 by 40 region, so tapping a button does not also move the
            // crosshair.
            ImageButton img_btn_right = new ImageButton();
            img_btn_right.ImageSource = new BitmapImage(new Uri("/Image/right.png", UriKind.Relative));
            img_btn_right.Height = 40;
            img_btn_right.Click += new RoutedEventHandler(btn_Click);
            KlineCanvas.Children.Add(img_btn_right);
            Canvas.SetLeft(img_btn_right, kline_Width - 40);
            Canvas.SetTop(img_btn_right, kline_Height - 40);

            ImageButton img_btn_left = new ImageButton();
            img_btn_left.ImageSource = new BitmapImage(new Uri("/Image/left.png", UriKind.Relative));
            img_btn_left.Height = 40;
            img_btn_left.Click += new RoutedEventHandler(btnN_Click);
            KlineCanvas.Children.Add(img_btn_left);
            Canvas.SetLeft(img_btn_left, kline_Width - 100);
            Canvas.SetTop(img_btn_left, kline_Height - 40);
        }

        /// <summary>
        /// Pads a number string with trailing zeros up to bit decimal places when it has fewer.
        /// With bit 2, "12" becomes "12.00" and "12.5" becomes "12.50". A string with more
        /// decimals, such as "12.345", is left as it is, and so is null.
        /// </summary>
        private void AddPiovt(ref String str)
        {
            if (str != null)
            {

                String tmp_str = "";
                for (int i = 0; i < bit; i++)
                {
                    tmp_str += "0";
                }

                if (str.LastIndexOf(".") < 0)
                {
                    str = str + "." + tmp_str;
                }
                else
                {
                    // Counts the digits after the last dot and appends zeros for the shortfall up
                    // to bit.
                    String substr = str.Substring(str.LastIndexOf(".") + 1);
                    if (substr == null)
                    {
                        str = str + tmp_str;
                        return;
                    }
                    else
                    {
                        String appendstr = "";
                        for (int i = substr.Count(); i < bit; i++)
                        {
                            appendstr += "0";
                        }
                        str = str + appendstr;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the 5, 10 and 20 averages as white, yellow and magenta polylines across the
        /// visible window. It uses the same price mapping as the candles, written as (value - top
        /// level) / (bottom level - top level). Each point sits at the left edge of its bar's slot.
        /// </summary>
        private void DrawAverageLine()
        {
            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            double x = 0;

            Polyline polyline = new Polyline();
            polyline.StrokeThickness = 1;
            polyline.Stroke = new SolidColorBrush(Colors.White);

            Polyline polyline2 = new Polyline();
            polyline2.StrokeThickness = 1;
            polyline2.Stroke = new SolidColorBrush(Colors.Yellow);

            Polyline polyline3 = new Polyline();
            polyline3.StrokeThickness = 1;
            polyline3.Stroke = new SolidColorBrush(Colors.Magenta);
            int klineBeginFlag=0;
            if(beginFlag == 0){
                klineBeginFlag = 0;
            }else{
                klineBeginFlag = beginFlag;
            }

            for (int i = 0; i < endScale; i++)
            {
                double y = kline_Height;
                if (smmacurve5.SMMA != null)
                {
                    y = kline_Height * ((smmacurve5.SMMA[i + klineBeginFlag] - scalesArray[4]) / (scalesArray[0] - scalesArray[4]));

                    // A value above the top level would give a negative y, so it is pinned to the
                    // top edge. Values below the bottom level are not clamped.
                    if (y < 0)
                    {
                        y = 0;
                    }

                    Point point = new Point(x, y);
                    // Absolute indices 0 to 3 are skipped here, and 0 to 8 and 0 to 18 for the
                    // other two curves: those bars come before a full period of closes exists.
                    // With beginFlag 0, the 5-bar line starts at the fifth slot.
                    if ((i + klineBeginFlag) >= 4)
                    {
                        polyline.Points.Add(point);
                    }
                }

                if (smmacurve10.SMMA != null)
                {
                    y = kline_Height * ((smmacurve10.SMMA[i + klineBeginFlag] - scalesArray[4]) / (scalesArray[0] - scalesArray[4]));

                    if (y < 0)
                    {
                        y = 0;
                    }

                    Point point = new Point(x, y);
                    if ((i + klineBeginFlag) >= 9)
                    {
                        polyline2.Points.Add(point);
                    }
                }

                if (smmacurve20.SMMA != null)
                {
                    y = kline_Height * ((smmacurve20.SMMA[i + klineBeginFlag] - scalesArray[4]) / (scalesArray[0] - scalesArray[4]));

                    if (y < 0)
                    {
                        y = 0;
                    }

                    Point point = new Point(x, y);

                    if ((i + klineBeginFlag) >= 19)
                    {
                        polyline3.Points.Add(point);
                    }
                }

                x = x + KLINE_WIDTH * 2;
            }
            KlineCanvas.Children.Add(polyline);
            KlineCanvas.Children.Add(polyline2);
            KlineCanvas.Children.Add(polyline3);
        }

        /// <summary>
        /// Clears the lower canvas, restores its frame and middle line, then draws the chart chosen
        /// by IdxNO. A value outside 0 to 5 leaves only the frame.
        /// </summary>
        private void DrawVolumeAndIndex()
        {
            if (this.dayDatas == null)
            {
                return;
            }
            VolumeCanvas.Children.Clear();
            VolumeCanvas.Children.Add(volumeRect);
            VolumeCanvas.Children.Add(horizenVline);

            if (IdxNO == 0)
            {
                DrawVolume();
            }
            else if (IdxNO == 1)
            {
                DrawMACD();
            }
            else if (IdxNO == 2)
            {
                DrawKDJ();
            }
            else if (IdxNO == 3)
            {
                DrawRSI();
            }
            else if (IdxNO == 4)
            {
                DrawDMA();
            }
            else if (IdxNO == 5)
            {
                DrawDMI();
            }
        }

        /// <summary>
        /// Draws one bar per visible day. Each height is the volume's share of 110% of the window's
        /// largest volume, so the tallest bar stops short of the top edge where the label sits.
        /// Rising or flat days get a red outline, and falling days get a bar filled with the down
        /// colour.
        /// </summary>
        private void DrawVolume()
        {
            if (this.dayDatas == null || localMaxVolume == 0)
            {
                return;
            }

            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            double x = 0;
            TextBlock textBlock = new TextBlock();
            textBlock.Text = scaleVolume;
            double newMaxVolume;

            // Headroom example: a localMaxVolume of 1000 makes the scale 1100. In a 290-pixel
            // area, a 1000 bar is then about 263.6 pixels tall and starts at y 26.4.
            newMaxVolume = localMaxVolume + localMaxVolume * 10 / 100;
            for (int i = 0; i < endScale; i++)
            {
                Rectangle rect = new Rectangle();

                double add = double.Parse(dayDatas.ElementAt(i + beginFlag).volume.name);

                // A negative volume draws no bar.
                if (add < 0)
                {
                    continue;
                }
                double height = volume_Height * add / newMaxVolume;
                double y = volume_Height - height;

                rect.Height = height;

                rect.Width = KLINE_WIDTH;
                Canvas.SetLeft(rect, x);
                Canvas.SetTop(rect, y);

                if (double.Parse(dayDatas.ElementAt(i + beginFlag).closePrice.name) >= double.Parse(dayDatas.ElementAt(i + beginFlag).openPrice.name))
                {
                    rect.Stroke = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    rect.Stroke = ARGB.getColor("FF21F510");
                    rect.Fill = ARGB.getColor("FF21F510");
                }
                VolumeCanvas.Children.Add(rect);
                x = x + KLINE_WIDTH * 2;
            }
            textBlock.SetValue(Canvas.LeftProperty, 0.0);
            textBlock.SetValue(Canvas.TopProperty, 0.0);
            VolumeCanvas.Children.Add(textBlock);
        }

        /// <summary>
        /// Shows the three averages at the given bar index. Setting Text to empty clears the
        /// previous runs before the label and value runs are added, and each block stays empty when
        /// its curve has no SMMA array. Callers pass either the crosshair bar or the last bar.
        /// </summary>
        private void PaintTitle(int index)
        {
            m5TextBlock.Text = "";
            if (this.smmacurve5.SMMA != null)
            {
                m5TextBlock.Inlines.Add(new Run { Foreground = new SolidColorBrush(Colors.White), Text = "M5:" });
                m5TextBlock.Inlines.Add(new Run { Foreground = new SolidColorBrush(Colors.White), Text = "" + Math.Round(this.smmacurve5.SMMA[index], this.bit) });
            }


            m10TextBlock.Text = "";
            if (this.smmacurve10.SMMA != null)
            {
                m10TextBlock.Inlines.Add(new Run { Foreground = new SolidColorBrush(Colors.Yellow), Text = "M10:" });
                m10TextBlock.Inlines.Add(new Run { Foreground = new SolidColorBrush(Colors.White), Text = "" + Math.Round(this.smmacurve10.SMMA[index], this.bit) });
            }


            m20TextBlock.Text = "";
            if (this.smmacurve20.SMMA != null)
            {
                m20TextBlock.Inlines.Add(new Run { Foreground = new SolidColorBrush(Colors.Magenta), Text = "M20:" });
                m20TextBlock.Inlines.Add(new Run { Foreground = new SolidColorBrush(Colors.White), Text = "" + Math.Round(this.smmacurve20.SMMA[index], this.bit) });
            }

        }

        /// <summary>
        /// Draws the DIF and DEA lines and the MACD bars around the middle of the lower area,
        /// scaled by macd.KD[0] with y = H/2 - H/2 * v / KD[0]. With H 290 and KD[0] 2, a value of
        /// 1 lands at y 72.5 and a value equal to KD[0] reaches the top.
        /// </summary>
        private void DrawMACD()
        {
            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            IndexMACD macd = new IndexMACD(this.dayDatas);
            macd.calculate();

            double x = 0;

            Polyline polyline = new Polyline();
            polyline.StrokeThickness = 2;
            polyline.Stroke = new SolidColorBrush(Colors.White);

            Polyline polyline2 = new Polyline();
            polyline2.Stroke = new SolidColorBrush(Colors.Yellow);
            polyline2.StrokeThickness = 2;

            // Labels: KD[0] at the top, a fixed 0.00 at the middle line and KD[2] at the bottom.
            TextBlock textBlock1 = new TextBlock();
            textBlock1.Text = Math.Round(macd.KD[0], bit) + "";
            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = "0.00";
            TextBlock textBlock3 = new TextBlock();
            textBlock3.Text = Math.Round(macd.KD[2], bit) + "";

            int calcBeginFlag = 0;
            if (beginFlag == 0)
            {
                calcBeginFlag = 0;
            }
            else
            {
                calcBeginFlag = beginFlag;
            }

            for (int i = 0; i < endScale; i++)
            {
                double y = volume_Height - volume_Height / 2;
                y = volume_Height / 2 - volume_Height / 2 * macd.DIF[i + calcBeginFlag] / macd.KD[0];
                Point point = new Point(x, y);
                polyline.Points.Add(point);

                y = volume_Height / 2 - volume_Height / 2 * macd.DEA[i + calcBeginFlag] / macd.KD[0];
                point = new Point(x, y);
                polyline2.Points.Add(point);

                y = volume_Height / 2 - volume_Height / 2 * macd.MACD[i + calcBeginFlag] / macd.KD[0];

                Util.D("y:" + y);
                Rectangle rect = new Rectangle();
                Canvas.SetLeft(rect, x);
                rect.Width = KLINE_WIDTH;
                // Positive bars run from y down to the middle line. Non-positive bars start at the
                // middle and extend down to y, so both heights come out non-negative when KD[0] is
                // positive.
                if (macd.MACD[i + calcBeginFlag] > 0)
                {
                    Canvas.SetTop(rect, y);
                    rect.Height = volume_Height / 2 * macd.MACD[i + calcBeginFlag] / macd.KD[0];
                    rect.Stroke = new SolidColorBrush(Colors.Red);
                    rect.Fill = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    Canvas.SetTop(rect, volume_Height / 2);
                    rect.Height = y - volume_Height / 2;
                    rect.Stroke = ARGB.getColor("FF21F510");
                    rect.Fill = ARGB.getColor("FF21F510");
                }
                VolumeCanvas.Children.Add(rect);
                x = x + KLINE_WIDTH * 2;
            }

            TextBlock k_text = new TextBlock();
            k_text.Text = "MACD";
            k_text.FontSize = 25;
            k_text.Foreground = new SolidColorBrush(Colors.White);
            k_text.SetValue(Canvas.LeftProperty, kline_Width - kline_Width / 4);
            k_text.SetValue(Canvas.TopProperty, volume_Height - volume_Height / 4);
            VolumeCanvas.Children.Add(k_text);

            VolumeCanvas.Children.Add(polyline);
            VolumeCanvas.Children.Add(polyline2);
            textBlock1.SetValue(Canvas.LeftProperty, 0.0);
            textBlock1.SetValue(Canvas.TopProperty, 0.0);
            textBlock1.Foreground = new SolidColorBrush(Colors.White);
            VolumeCanvas.Children.Add(textBlock1);
            textBlock2.SetValue(Canvas.LeftProperty, 0.0);
            textBlock2.SetValue(Canvas.TopProperty, volume_Height - volume_Height / 2 - 12);
            textBlock2.Foreground = new SolidColorBrush(Colors.White);
            VolumeCanvas.Children.Add(textBlock2);
            textBlock3.SetValue(Canvas.LeftProperty, 0.0);
            textBlock3.SetValue(Canvas.TopProperty, volume_Height - 25);
            textBlock3.Foreground = new SolidColorBrush(Colors.White);
            VolumeCanvas.Children.Add(textBlock3);
        }

        /// <summary>
        /// Draws K, D and J as white, yellow and purple lines, mapping 0 to the bottom and
        /// kdj.KD[0] to the top with y = H - H * v / KD[0]. Values outside 0 to KD[0] are not
        /// clamped and fall outside the panel.
        /// </summary>
        private void DrawKDJ()
        {
            IndexKDJ kdj = new IndexKDJ(this.dayDatas);
            kdj.calculate();

            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            double x = 0;

            Polyline polyline = new Polyline();
            polyline.StrokeThickness = 2;
            polyline.Stroke = new SolidColorBrush(Colors.White);

            Polyline polyline2 = new Polyline();
            polyline2.Stroke = new SolidColorBrush(Colors.Yellow);
            polyline2.StrokeThickness = 2;

            Polyline polyline3 = new Polyline();
            polyline3.Stroke = new SolidColorBrush(Colors.Purple);
            polyline3.StrokeThickness = 2;

            // Labels show KD[0], KD[1] and KD[2] at the top, middle and bottom.
            TextBlock textBlock1 = new TextBlock();
            textBlock1.Text = Math.Round(kdj.KD[0], bit) + "";
            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = Math.Round(kdj.KD[1], bit) + "";
            TextBlock textBlock3 = new TextBlock();
            textBlock3.Text = Math.Round(kdj.KD[2], bit) + "";

            int calcBeginFlag = 0;
            if (beginFlag == 0)
            {
                calcBeginFlag = 0;
            }
            else
            {
                calcBeginFlag = beginFlag;
            }

            for (int i = 0; i < endScale; i++)
            {
                double y = volume_Height / 2;
                y = volume_Height - volume_Height * kdj.Kz[i + calcBeginFlag] / kdj.KD[0];
                Point point = new Point(x, y);
                polyline.Points.Add(point);

                y = volume_Height - volume_Height * kdj.Dz[i + calcBeginFlag] / kdj.KD[0];
                point = new Point(x, y);
                polyline2.Points.Add(point);

                y = volume_Height - volume_Height * kdj.Jz[i + calcBeginFlag] / kdj.KD[0];
                point = new Point(x, y);
                polyline3.Points.Add(point);
                x = x + KLINE_WIDTH * 2;
            }

            TextBlock k_text = new TextBlock();
            k_text.Text = "KDJ";
            k_text.FontSize = 25;
            k_text.SetValue(Canvas.LeftProperty, kline_Width - kline_Width / 4);
            k_text.SetValue(Canvas.TopProperty, volume_Height - volume_Height / 4);

            VolumeCanvas.Children.Add(k_text);
            VolumeCanvas.Children.Add(polyline);
            VolumeCanvas.Children.Add(polyline2);
            VolumeCanvas.Children.Add(polyline3);

            textBlock1.SetValue(Canvas.LeftProperty, 0.0);
            textBlock1.SetValue(Canvas.TopProperty, 0.0);
            VolumeCanvas.Children.Add(textBlock1);
            textBlock2.SetValue(Canvas.LeftProperty, 0.0);
            textBlock2.SetValue(Canvas.TopProperty, volume_Height / 2 - 12);
            VolumeCanvas.Children.Add(textBlock2);
            textBlock3.SetValue(Canvas.LeftProperty, 0.0);
            textBlock3.SetValue(Canvas.TopProperty, volume_Height - 25);
            VolumeCanvas.Children.Add(textBlock3);
            k_text.Foreground = new SolidColorBrush(Colors.White);
            textBlock1.Foreground = new SolidColorBrush(Colors.White);
            textBlock2.Foreground = new SolidColorBrush(Colors.White);
            textBlock3.Foreground = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Draws the rsi6, rsi12 and rsi24 series in yellow, green and blue, with rsi.KD[0] at the
        /// top and 0 at the bottom: y = H * (KD[0] - v) / KD[0]. Only two labels are drawn, KD[0]
        /// at the top and KD[1] at the bottom.
        /// </summary>
        private void DrawRSI()
        {
            IndexRSI rsi = new IndexRSI(dayDatas);
            rsi.calculate();

            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            double x = 0;

            Polyline polyline = new Polyline();
            polyline.StrokeThickness = 2;
            polyline.Stroke = new SolidColorBrush(Colors.Yellow);

            Polyline polyline2 = new Polyline();
            polyline2.StrokeThickness = 2;
            polyline2.Stroke = new SolidColorBrush(Colors.Green);

            Polyline polyline3 = new Polyline();
            polyline3.StrokeThickness = 2;
            polyline3.Stroke = new SolidColorBrush(Colors.Blue);

            TextBlock textBlock1 = new TextBlock();
            textBlock1.Text = Math.Round(rsi.KD[0], bit) + "";

            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = Math.Round(rsi.KD[1], bit) + "";
            int calcBeginFlag = 0;
            if (beginFlag == 0)
            {
                calcBeginFlag = 0;
            }
            else
            {
                calcBeginFlag = beginFlag;
            }

            for (int i = 0; i < endScale; i++)
            {
                double y = volume_Height;
                y = volume_Height * (rsi.KD[0] - rsi.rsi6[i + calcBeginFlag]) / rsi.KD[0];
                // A point exactly on the top edge is drawn 5 pixels lower, inside the frame
                // instead of on the frame line.
                if (y == 0)
                {
                    y = 5;
                }
                Point point = new Point(x, y);
                polyline.Points.Add(point);

                y = volume_Height * (rsi.KD[0] - rsi.rsi12[i + calcBeginFlag]) / rsi.KD[0];
                if (y == 0)
                {
                    y = 5;
                }
                point = new Point(x, y);
                polyline2.Points.Add(point);

                y = volume_Height * (rsi.KD[0] - rsi.rsi24[i + calcBeginFlag]) / rsi.KD[0];
                if (y == 0)
                {
                    y = 5;
                }
                point = new Point(x, y);
                polyline3.Points.Add(point);
                x = x + KLINE_WIDTH * 2;
            }

            TextBlock k_text = new TextBlock();
            k_text.Text = "RSI";
            k_text.FontSize = 25;
            k_text.SetValue(Canvas.LeftProperty, kline_Width - kline_Width / 4);
            k_text.SetValue(Canvas.TopProperty, volume_Height - volume_Height / 4);

            VolumeCanvas.Children.Add(k_text);
            VolumeCanvas.Children.Add(polyline);
            VolumeCanvas.Children.Add(polyline2);
            VolumeCanvas.Children.Add(polyline3);
            textBlock1.SetValue(Canvas.LeftProperty, 0.0);
            textBlock1.SetValue(Canvas.TopProperty, 0.0);
            VolumeCanvas.Children.Add(textBlock1);
            textBlock2.SetValue(Canvas.LeftProperty, 0.0);
            textBlock2.SetValue(Canvas.TopProperty, volume_Height - 25);
            VolumeCanvas.Children.Add(textBlock2);
            k_text.Foreground = new SolidColorBrush(Colors.White);
            textBlock1.Foreground = new SolidColorBrush(Colors.White);
            textBlock2.Foreground = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Draws the DIF and AMA lines in white and yellow with dma.KD[0] at the top and dma.KD[1]
        /// at the bottom, labelling those two values.
        /// </summary>
        private void DrawDMA()
        {
            IndexDMA dma = new IndexDMA(this.dayDatas);
            dma.calculate();

            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            double x = 0;

            Polyline polyline = new Polyline();
            polyline.StrokeThickness = 2;
            polyline.Stroke = new SolidColorBrush(Colors.White);

            Polyline polyline2 = new Polyline();
            polyline2.Stroke = new SolidColorBrush(Colors.Yellow);
            polyline2.StrokeThickness = 2;

            TextBlock textBlock1 = new TextBlock();
            textBlock1.Text = Math.Round(dma.KD[0], bit) + "";

            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = Math.Round(dma.KD[1], bit) + "";
            int calcBeginFlag;
            if (beginFlag == 0)
            {
                calcBeginFlag = 0;
            }
            else
            {
                calcBeginFlag = beginFlag;
            }
            for (int i = 0; i < endScale; i++)
            {
                double y = volume_Height;

                // y = H * (KD[0] - v) / (KD[0] - KD[1]). With KD[0] 2, KD[1] -2 and H 290, a value
                // of 0 lands at 145, the middle.
                y = volume_Height * (dma.KD[0] - dma.DIF[i + calcBeginFlag]) / (dma.KD[0] - dma.KD[1]);

                Point point = new Point(x, y);
                polyline.Points.Add(point);

                y = volume_Height * (dma.KD[0] - dma.AMA[i + calcBeginFlag]) / (dma.KD[0] - dma.KD[1]);
                point = new Point(x, y);
                polyline2.Points.Add(point);

                x = x + KLINE_WIDTH * 2;
            }


            TextBlock k_text = new TextBlock();
            k_text.Text = "DMA";
            k_text.FontSize = 25;
            k_text.Foreground = new SolidColorBrush(Colors.White);
            k_text.SetValue(Canvas.LeftProperty, kline_Width - kline_Width / 4);
            k_text.SetValue(Canvas.TopProperty, volume_Height - volume_Height / 4);

            VolumeCanvas.Children.Add(k_text);
            VolumeCanvas.Children.Add(polyline);
            VolumeCanvas.Children.Add(polyline2);
            textBlock1.SetValue(Canvas.LeftProperty, 0.0);
            textBlock1.SetValue(Canvas.TopProperty, 0.0);
            textBlock1.Foreground = new SolidColorBrush(Colors.White);
            textBlock2.Foreground = new SolidColorBrush(Colors.White);
            VolumeCanvas.Children.Add(textBlock1);
            textBlock2.SetValue(Canvas.LeftProperty, 0.0);
            textBlock2.SetValue(Canvas.TopProperty, volume_Height - 25);
            VolumeCanvas.Children.Add(textBlock2);
        }

        /// <summary>
        /// Draws PDI, MDI, ADX and ADXR against a range of 0 to dmi.KD[0], with the same mapping as
        /// RSI but without the top-edge nudge. Labels show KD[0] at the top and KD[1] at the
        /// bottom.
        /// </summary>
        private void DrawDMI()
        {
            IndexDMI dmi = new IndexDMI(this.dayDatas);
            dmi.calcuate();

            int endScale = dayDatas.Count > beginFlag + DRAW_DAYDATA_NUM?DRAW_DAYDATA_NUM:dayDatas.Count - beginFlag;

            double x = 0;

            Polyline polyline = new Polyline();
            polyline.StrokeThickness = 2;
            polyline.Stroke = new SolidColorBrush(Colors.White);

            Polyline polyline2 = new Polyline();
            polyline2.StrokeThickness = 2;
            polyline2.Stroke = new SolidColorBrush(Colors.Yellow);

            Polyline polyline3 = new Polyline();
            polyline3.StrokeThickness = 2;
            polyline3.Stroke = new SolidColorBrush(Colors.Purple);

            Polyline polyline4 = new Polyline();
            polyline4.StrokeThickness = 2;
            polyline4.Stroke = new SolidColorBrush(Colors.Green);

            TextBlock textBlock1 = new TextBlock();
            textBlock1.Text = Math.Round(dmi.KD[0], bit) + "";
            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = Math.Round(dmi.KD[1], bit) + "";
            int calcBeginFlag;
            if (beginFlag == 0)
            {
                calcBeginFlag = 0;
            }
            else
            {
                calcBeginFlag = beginFlag;
            }

            for (int i = 0; i < endScale; i++)
            {
                double y = volume_Height;
                y = volume_Height * (dmi.KD[0] - dmi.PDI[i + calcBeginFlag]) / dmi.KD[0];

                Point point = new Point(x, y);
                polyline.Points.Add(point);

                y = volume_Height * (dmi.KD[0] - dmi.MDI[i + calcBeginFlag]) / dmi.KD[0];
                point = new Point(x, y);
                polyline2.Points.Add(point);

                y = volume_Height * (dmi.KD[0] - dmi.ADX[i + calcBeginFlag]) / dmi.KD[0];
                point = new Point(x, y);
                polyline3.Points.Add(point);

                y = volume_Height * (dmi.KD[0] - dmi.ADXR[i + calcBeginFlag]) / dmi.KD[0];
                point = new Point(x, y);
                polyline4.Points.Add(point);

                x = x + KLINE_WIDTH * 2;
            }


            TextBlock k_text = new TextBlock();
            k_text.Text = "DMI";
            k_text.FontSize = 25;
            k_text.Foreground = new SolidColorBrush(Colors.White);
            k_text.SetValue(Canvas.LeftProperty, kline_Width - kline_Width / 4);
            k_text.SetValue(Canvas.TopProperty, volume_Height - volume_Height / 4);

            VolumeCanvas.Children.Add(k_text);
            VolumeCanvas.Children.Add(polyline);
            VolumeCanvas.Children.Add(polyline2);
            VolumeCanvas.Children.Add(polyline3);
            VolumeCanvas.Children.Add(polyline4);
            textBlock1.SetValue(Canvas.LeftProperty, 0.0);
            textBlock1.SetValue(Canvas.TopProperty, 0.0);
            textBlock1.Foreground = new SolidColorBrush(Colors.White);
            textBlock2.Foreground = new SolidColorBrush(Colors.White);
            VolumeCanvas.Children.Add(textBlock1);
            textBlock2.SetValue(Canvas.LeftProperty, 0.0);
            textBlock2.SetValue(Canvas.TopProperty, volume_Height - 25);
            VolumeCanvas.Children.Add(textBlock2);
        }

        /// <summary>
        /// Press on the upper canvas: records the point for the distance check in SetOnMoseMove,
        /// ignores the paging-button corner and otherwise draws the crosshair at the point. Does
        /// nothing before data arrives.
        /// </summary>
        void KlineCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (dayDatas == null)
            {
                return;
            }
            Point p = e.GetPosition(this.KlineCanvas);
            this.lastX = p.X;
            this.lastY = p.Y;

            if (p.X > kline_Width - 100 && p.Y > kline_Height - 40)
            {
                return;
            }

            DrawYB(p);
        }

        /// <summary>
        /// Moves the crosshair and detail box to the bar under p. The slot is floor(p.X / 12), and
        /// the vertical line passes through slot * 12 + 3, the middle of the 6-pixel body. The
        /// horizontal line marks that bar's close. The box is then filled from the bar, and the
        /// titles switch to that bar's averages.
        /// </summary>
        void DrawYB(Point p)
        {
            if (this.dayDatas == null || dayDatas.Count == 0)
            {
                return;
            }
            // The crosshair lines and InfoWindow are reused objects, so they are removed before
            // being added again; a panel rejects adding an element that is already in its
            // Children.
            KlineCanvas.Children.Remove(klineHorizontalYB);
            KlineCanvas.Children.Remove(klineVerticalYB);
            VolumeCanvas.Children.Remove(zbYB);
            KlineCanvas.Children.Remove(InfoWindow);

            // Example: p.X 50 gives slot 4, left = 4 * 12 + 3 = 51, and index beginFlag + 4.
            // KLINE_WIDTH / 2 is integer division and gives 3.
            int index = (int)(p.X / (KLINE_WIDTH * 2)) + beginFlag;
            double left = (int)(p.X / (KLINE_WIDTH * 2)) * (KLINE_WIDTH * 2) + (KLINE_WIDTH) / 2;

            // A press to the right of the last bar snaps to that bar. Under integer arithmetic the
            // expression reduces to (index - beginFlag) * 12 + 3, the same centre formula.
            if (index > dayDatas.Count - 1)
            {
                index = dayDatas.Count - 1;
                left = (index - beginFlag) * KLINE_WIDTH * 2 / (KLINE_WIDTH * 2) * (KLINE_WIDTH * 2) + (KLINE_WIDTH) / 2;
            }

            this.klineHorizontalYB.X1 = 0;
            this.klineHorizontalYB.X2 = kline_Width;
            this.klineHorizontalYB.Y1 = this.klineHorizontalYB.Y2 = kline_Height * (scalesArray[4] - double.Parse(dayDatas[index].closePrice.name)) / (scalesArray[4] - scalesArray[0]);
            this.klineHorizontalYB.Stroke = new SolidColorBrush(Colors.White);

            this.klineVerticalYB.X1 = this.klineVerticalYB.X2 = left;
            this.klineVerticalYB.Y1 = 0;
            this.klineVerticalYB.Y2 = kline_Height;
            this.klineVerticalYB.Stroke = new SolidColorBrush(Colors.White);

            this.zbYB.X1 = this.zbYB.X2 = left;
            this.zbYB.Y1 = 0;
            this.zbYB.Y2 = volume_Height;
            this.zbYB.Stroke = new SolidColorBrush(Colors.White);


            KlineCanvas.Children.Add(klineVerticalYB);
            KlineCanvas.Children.Add(klineHorizontalYB);
            VolumeCanvas.Children.Add(zbYB);

            double infoX;
            // The box goes to the half of the chart away from the touch. A press in the left half
            // puts it 2 pixels in from the right edge; otherwise it goes 2 pixels in from the left
            // edge.
            if (p.X < (kline_Width / 2))
            {
                InfoWindow.SetValue(Canvas.LeftProperty, (double)(kline_Width - InfoWindow.Width - 2));
            }
            else
            {
                infoX = 0;
                InfoWindow.SetValue(Canvas.LeftProperty, (double)(infoX + 2));
            }

            DayData data = dayDatas[index];

            string t = data.time.name;
            string open = data.openPrice.name;
            string close = data.closePrice.name;
            string high = data.highPrice.name;
            string low = data.lowPrice.name;
            string vol = data.volume.name;
            this.PaintTitle(index);

            windowTime.Text = t;

            windowOpen.Text = open;

            windowClose.Text = close;

            windowHigh.Text = high;

            windowLow.Text = low;

            // Same volume formatting as in CalcScales, except that small values are rounded to two
            // places.
            double value1 = double.Parse(vol);
            string amount1 = "";
            if (value1 >= 100000 && value1 < 100000000)
            {
                amount1 = Math.Round(value1 / 10000, 2) + "万手";
            }
            else if (value1 >= 100000000)
            {
                amount1 = Math.Round(value1 / 100000000, 2) + "亿手";
            }
            else
            {
                amount1 = Math.Round(value1, 2) + "手";
            }
            windowAmount.Text = amount1;
            // Each field takes its colour from the colour id carried with its value.
            windowTime.Foreground = new SolidColorBrush(Util.GetColorByID(data.time.color));

            windowOpen.Foreground = new SolidColorBrush(Util.GetColorByID(data.openPrice.color));

            windowClose.Foreground = new SolidColorBrush(Util.GetColorByID(data.closePrice.color));

            windowHigh.Foreground = new SolidColorBrush(Util.GetColorByID(data.highPrice.color));

            windowLow.Foreground = new SolidColorBrush(Util.GetColorByID(data.lowPrice.color));

            windowAmount.Foreground = new SolidColorBrush(Util.GetColorByID(data.volume.color));
            // Added last so the box is drawn above the crosshair lines.
            InfoWindow.Visibility = Visibility.Visible;
            KlineCanvas.Children.Add(InfoWindow);
        }

        void KlineCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this.KlineCanvas);
            SetOnMoseMove(p);
        }

        /// <summary>
        /// Redraws the crosshair only when the pointer has moved less than
        /// ConfigStr.MOVING_SPEED_LIMIT horizontally since the last event. lastX is updated on
        /// every call, so a single fast jump is skipped and the slower moves after it track again.
        /// Positions are expected in KlineCanvas coordinates.
        /// </summary>
        public void SetOnMoseMove(Point p)
        {
            double x1 = Math.Abs(p.X - lastX);
            lastX = p.X;
            if (x1 < ConfigStr.MOVING_SPEED_LIMIT)
            {
                DrawYB(p);
            }
        }

        /// <summary>
        /// Dismisses the detail box and the crosshair and restores the titles to the last bar's
        /// averages.
        /// </summary>
        void InfoWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            KlineCanvas.Children.Remove(InfoWindow);
            KlineCanvas.Children.Remove(klineHorizontalYB);
            KlineCanvas.Children.Remove(klineVerticalYB);
            VolumeCanvas.Children.Remove(zbYB);
            PaintTitle(dayDatas.Count - 1);
        }

        /// <summary>
        /// Cycles the lower chart from 0 through 5 and back to 0, and redraws only the lower
        /// canvas; the candles and the window stay unchanged.
        /// </summary>
        void VolumeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IdxNO++;
            if (IdxNO > 5)
            {
                IdxNO = 0;
            }

            this.DrawVolumeAndIndex();
        }

        /// <summary>
        /// Moves the window five bars later while bars remain beyond it. With 100 bars and room for
        /// 40, beginFlag 55 becomes 60 and then stops, because 100 - 60 is not greater than 40. The
        /// redraw is queued on the dispatcher.
        /// </summary>
        void btn_Click(object sender, RoutedEventArgs e)
        {
            if (dayDatas.Count - beginFlag > DRAW_DAYDATA_NUM)
            {
                beginFlag = beginFlag + 5;
                Deployment.Current
                      .Dispatcher
                      .BeginInvoke(new Action(() =>
                      {
                          DrawKline();
                      }));
            }
        }

        /// <summary>
        /// Moves the window five bars earlier, stopping at 0: beginFlag 7 becomes 2 and then 0. At
        /// 0 nothing happens and nothing is redrawn.
        /// </summary>
        void btnN_Click(object sender, RoutedEventArgs e)
        {
            if (beginFlag > 5)
            {
                beginFlag = beginFlag - 5;
                Deployment.Current
                      .Dispatcher
                      .BeginInvoke(new Action(() =>
                      {
                          DrawKline();
                      }));
            }
            else if (beginFlag > 0 && beginFlag <= 5)
            {
                beginFlag = 0;
                Deployment.Current
                      .Dispatcher
                      .BeginInvoke(new Action(() =>
                      {
                          DrawKline();
                      }));
            }
        }

        /// <summary>
        /// Info marker tapped: reads the bar time stored in the button's Tag and asks the page to
        /// show the notice for this stock, period and time. The casts assume the sender is a Button
        /// and Config.PAGEINDEX is a StockDetailPage.
        /// </summary>
        void btn_Info_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string dataTime = (string)b.Tag;
            StockDetailPage page = (StockDetailPage)Config.PAGEINDEX;
            page.AlertNotice(stockID, kLineType, dataTime);
        }
    }
}
