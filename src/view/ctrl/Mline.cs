/*
 * Draws an intraday minute chart for one stock: a white price line and a yellow average line over
 * a gridded price panel and, outside the compact mode, a volume bar panel, scale labels and a
 * touch crosshair with an info box. Show asks MlineServer for data, and its callback BackMlineData
 * stores the minute list, scale strings and maximum volume, builds a fresh SMMACurve and queues
 * DrawMline on the UI thread. DrawMline clears both canvases, repaints the grid, fills the curve
 * and then draws labels and lines. DrawYB relies on the crosshair lines that Mline_Loaded creates.
 */
#pragma warning disable 1591

namespace LORVILIA.Code.view.ctrl
{
    using Microsoft.Phone.Controls;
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
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using LORVILIA.Code.config;
    using LORVILIA.Code.entity;
    using LORVILIA.Code.util;
    using LORVILIA.Code.util.tools;
    using LORVILIA.Code.view.stock;
    using LORVILIA.Code.service.stock;

    public partial class Mline : UserControl
    {
        #region fields
        /// <summary>
        /// Left offset of the plot area; the constructor sets it to 0 and nothing here changes it,
        /// so every x position starts at the canvas edge.
        /// </summary>
        private double PVLeft;
        private Polyline priceLine;
        private Polyline averageLine;
        /// <summary>
        /// Horizontal pixels per minute slot, recomputed on every redraw as mline_Width /
        /// minDataNum.
        /// </summary>
        private double dynamicGap;
        /// <summary>
        /// Number of minute slots in the whole session, taken from the server's totalData; it fixes
        /// the x scale, so a half-finished day fills only part of the width.
        /// </summary>
        private int minDataNum;
        /// <summary>
        /// Last touch x, used by SetOnMoseMove to measure how far the finger jumped between two
        /// move events.
        /// </summary>
        private double lastX;
        private double lastY;
        public double mline_Width;
        public double mline_Height;
        private double volume_Width;
        private double volume_Height;
        private MlineServer mlineServer;
        private string stockID;
        private int mlineFlag;
        private MlineData mlineData;
        private List<MinuteData> minuteDatas;
        private SMMACurve smmaCurve;
        private double maxVolume;
        private string midScale;
        /// <summary>
        /// Vertical crosshair line in the price panel; it is kept out of the redraw cleanup so it
        /// survives new data.
        /// </summary>
        private Line priceYB;
        private Line amountYB;
        #endregion

        #region constructor
        /// <summary>
        /// Default sizes only; the callback replaces the two scale arrays with the server's own
        /// arrays.
        /// </summary>
        private string[] ScalesOfPrice = new string[5];

        private string[] ScalesOfUpPrice = new string[2];

        private string[] ScalesOfDownPrice = new string[2];

        // constructor, four parameters: stockID as string; W and H of the size of this Chart; the control flag.
        public Mline(string stockID, double width, double height, int ctrlFlag)
        {
            InitializeComponent();
            this.stockID = stockID;
            mlineFlag = ctrlFlag;
            PVLeft = 0;
            MlineGrid.Height = height;
            MlineGrid.Width = width;
            // Flag 0 is the compact detail-page mode: no volume panel, no labels and no touch
            // handlers, so volume_Height stays 0.
            if (mlineFlag == 0)
            {
                //股票详细页
                mline_Width = MlineGrid.Width;
                mline_Height = MlineGrid.Height - 40;
            }
            else
            {
                mline_Width = MlineGrid.Width;
                // Example: a height of 500 gives a 300 px price panel and a 500 - 300 - 70 = 130
                // px volume panel.
                mline_Height = MlineGrid.Height * 3 / 5 ;
                volume_Width = MlineGrid.Width;
                volume_Height = MlineGrid.Height - mline_Height - 70;
                MlineCanvas.MouseLeftButtonDown += this.MlineCanvas_MouseLeftButtonDown;
                MlineCanvas.MouseMove += this.MlineCanvas_MouseMove;
                infoWindow.MouseLeftButtonDown += this.InfoWindow_MouseLeftButtonDown;
            }
            // The server reports back through BackMlineData, which may run off the UI thread.
            mlineServer = new MlineServer(this.BackMlineData);
        }
        #endregion

        #region event handling
        private void Mline_Loaded(object sender, RoutedEventArgs e)
        {
            // Both crosshair lines are built once here and later only moved by DrawYB, which
            // removes and re-adds them to keep them on top.
            priceYB = new Line();
            priceYB.Y1 = 0;
            priceYB.Y2 = mline_Height;
            priceYB.Stroke = new SolidColorBrush(Colors.White);
            priceYB.StrokeThickness = 1;

            amountYB = new Line();
            amountYB.Y1 = 0;
            // In compact mode volume_Height is 0, so this line has no length.
            amountYB.Y2 = volume_Height;
            amountYB.Stroke = new SolidColorBrush(Colors.White);
            amountYB.StrokeThickness = 1;
            PaintMainPanel();
        }

        public void Show()
        {
            this.mlineServer.Run(this.stockID);
        }
        #endregion

        #region 回调
        private void BackMlineData(MlineData mlineData)
        {
            // Empty or missing data leaves the previous chart and its fields untouched.
            if (mlineData == null)
            {
                return;
            }
            if (mlineData.minuteDatas == null || mlineData.minuteDatas.Count == 0)
            {
                return;
            }
            this.minuteDatas = mlineData.minuteDatas;
            minDataNum = mlineData.totalData;
            ScalesOfUpPrice = mlineData.upPriceArray;
            ScalesOfDownPrice = mlineData.downPriceArray;

            midScale = mlineData.midScale;
            try
            {
                // An unparsable maximum volume becomes 0, which later turns off the volume bars.
                maxVolume = double.Parse(mlineData.maxVolume);
            }
            catch
            {
                maxVolume = 0;
            }
            this.mlineData = mlineData;
            // A new curve sized to the full session is built per callback, so old averages are not
            // reused.
            smmaCurve = new SMMACurve(minDataNum);
            // Drawing touches UI elements, so it is queued on the dispatcher thread rather than
            // run in the callback.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                DrawMline();
            });
        }
        #endregion

        #region 绘制
        private void PaintMainPanel()
        {
            Rectangle priceBorder = new Rectangle();
            // PVLeft is 0 here, so the frame corners are square.
            priceBorder.RadiusX = PVLeft;
            priceBorder.RadiusY = 0;
            priceBorder.Width = mline_Width;
            priceBorder.Height = mline_Height;
            priceBorder.Stroke = new SolidColorBrush(Colors.White);

            MlineCanvas.Children.Add(priceBorder);

            // 绘制中线
            Line[] xLines = new Line[3];
            for (int i = 0; i < xLines.Length; i++)
            {
                xLines[i] = new Line();
                xLines[i].X1 = PVLeft;
                xLines[i].X2 = PVLeft + mline_Width;
                // Gridlines sit at quarter heights: with a 300 px panel they fall at 75, 150 and
                // 225; only the middle one (i == 1) is drawn at full opacity.
                xLines[i].Y1 = xLines[i].Y2 = (i + 1) * mline_Height / (xLines.Length + 1);
                xLines[i].Stroke = new SolidColorBrush(Colors.Gray);
                if (i != 1)
                {
                    xLines[i].Opacity = 0.5;
                }
                MlineCanvas.Children.Add(xLines[i]);
            }

            Line yLine = new Line();
            // The vertical line marks the middle of the session on the x axis.
            yLine.X1 = yLine.X2 = mline_Width / 2;
            yLine.Y1 = 0;
            yLine.Y2 = mline_Height;
            yLine.Stroke = new SolidColorBrush(Colors.Gray);
            MlineCanvas.Children.Add(yLine);

            if (mlineFlag != 0)
            {
                Rectangle volumnBorder = new Rectangle();
                volumnBorder.RadiusX = PVLeft;
                volumnBorder.RadiusY = 0;
                volumnBorder.Width = volume_Width;
                volumnBorder.Height = volume_Height;
                volumnBorder.Stroke = new SolidColorBrush(Colors.White);
                AmountCanvas.Children.Add(volumnBorder);

                Line x2 = new Line();
                x2.X1 = 0;
                x2.X2 = volume_Width;
                x2.Y1 = x2.Y2 = volume_Height / 2;
                x2.Stroke = new SolidColorBrush(Colors.Gray);
                AmountCanvas.Children.Add(x2);

                Line y2 = new Line();
                // Uses the price panel width so the volume midline lines up with the price midline
                // above it.
                y2.X1 = y2.X2 = mline_Width / 2;
                y2.Y1 = 0;
                y2.Y2 = volumnBorder.Height;
                y2.Stroke = new SolidColorBrush(Colors.Gray);
                AmountCanvas.Children.Add(y2);
            }
        }

        private void DrawMline()
        {
            try
            {
                // Each redraw starts from the empty panel and its frame; the info box and the
                // crosshair stay where they are.
                foreach (UIElement drawn in MlineCanvas.Children.Where(c => c != infoWindow && c != priceYB).ToList())
                {
                    MlineCanvas.Children.Remove(drawn);
                }
                foreach (UIElement drawn in AmountCanvas.Children.Where(c => c != amountYB).ToList())
                {
                    AmountCanvas.Children.Remove(drawn);
                }
                // Grid first, then labels and lines, so the data is painted on top of the frame.
                PaintMainPanel();
                CalcSmma();
                // Labels are drawn only for flag 1; any other non-zero flag gets the volume frame
                // but no labels.
                if (mlineFlag == 1)
                {
                    PaintScale();
                }
                PaintPriceAndVolumn();
                // Removing and re-adding the info box moves it to the end of the child list, which
                // keeps it above the newly drawn lines.
                if (MlineCanvas.Children.Contains(infoWindow))
                {
                    MlineCanvas.Children.Remove(infoWindow);
                    MlineCanvas.Children.Add(infoWindow);
                }
            }
            catch
            {
            }
        }

        private void CalcSmma()
        {
            // Price and Volume are filled by index, so the curve's arrays must hold at least
            // minuteDatas.Count entries; it was sized from minDataNum.
            this.smmaCurve.Count = minDataNum;
            for (int i = 0; i < minuteDatas.Count; i++)
            {
                double price = double.Parse(minuteDatas.ElementAt(i).newPrice.name);
                double v = double.Parse(minuteDatas.ElementAt(i).volume.name);
                smmaCurve.Price[i] = price;
                smmaCurve.Volume[i] = v;
            }
            // The SMMA values this produces are what the yellow average line and the info box's
            // average read.
            smmaCurve.ccMathMA(true);
        }

        /// <summary>
        /// 绘制线条
        /// </summary>
        private void PaintPriceAndVolumn()
        {
            priceLine = new Polyline();
            priceLine.Stroke = new SolidColorBrush(Colors.White);
            priceLine.StrokeThickness = 1.5;

            averageLine = new Polyline();
            averageLine.Stroke = new SolidColorBrush(Colors.Yellow);
            averageLine.StrokeThickness = 1.5;
            // Example: a 480 px panel and 240 slots give 2 px per minute, so minute 50 sits at x =
            // 100.
            dynamicGap = mline_Width / minDataNum;
            // dynamicGap is set before this check, and an empty list adds no lines at all.
            if (minuteDatas.Count< 1)
            {
                return;
            }
            for (int i = 0; i < minuteDatas.Count; i++)
            {
                double xPV;
                double yPV;
                double price = double.Parse(minuteDatas.ElementAt(i).newPrice.name);
                
                if (price <= 0)
                {
                    // Negative prices are clamped to 0 so they map to the panel floor instead of
                    // below it.
                    price = 0;
                }
                xPV = PVLeft + i * dynamicGap;

                // Maps the price linearly between the lowest label (ScalesOfDownPrice[0]) at the
                // bottom and the highest (ScalesOfUpPrice[1]) at the top; with H = 300, range 9.5
                // to 10.5 and price 10.0 this gives y = 150.
                yPV = mline_Height - mline_Height * (price - double.Parse(ScalesOfDownPrice[0])) / (double.Parse(ScalesOfUpPrice[1]) - double.Parse(ScalesOfDownPrice[0]));
                
                if (yPV > mline_Height-5)
                {
                    yPV = mline_Height-5;
                }
                Point point = new Point(xPV, yPV);
                priceLine.Points.Add(point);
            }
            for (int i = 0; i < minuteDatas.Count; i++)
            {
                double xPV;
                double yPV;
                xPV = PVLeft + i * dynamicGap;

                // The average uses the same mapping and clamp as the price line, so both share one
                // scale.
                yPV = mline_Height - mline_Height * (smmaCurve.SMMA[i] - double.Parse(ScalesOfDownPrice[0])) / (double.Parse(ScalesOfUpPrice[1]) - double.Parse(ScalesOfDownPrice[0]));
                
                if (yPV > mline_Height-5)
                {
                    yPV = mline_Height-5;
                }
                Point point = new Point(xPV, yPV);
                averageLine.Points.Add(point);
            }

            this.MlineCanvas.Children.Add(priceLine);
            this.MlineCanvas.Children.Add(averageLine);
            if (mlineFlag != 0)
            {
                for (int i = 0; i < minuteDatas.Count; i++)
                {
                    double xPV;
                    xPV = PVLeft + i * dynamicGap;
                    // Minutes flagged "1" get a clickable icon at the top of the panel, carrying
                    // the minute text in Tag for btn_Info_Click.
                    if (minuteDatas[i].infoFlag.name.Equals("1"))
                    {
                        ImageButton btn = new ImageButton();
                        btn.ImageSource = new BitmapImage(new Uri("/Image/info.png", UriKind.Relative));
                        btn.Height = 27;
                        btn.Click += this.btn_Info_Click;
                        btn.Tag = minuteDatas[i].minute.name;
                        this.MlineCanvas.Children.Add(btn);
                        Canvas.SetLeft(btn, xPV);
                        Canvas.SetTop(btn, 0);
                    }
                }
            }


            // With no maximum there is no scale for the bars, so the method stops after the price
            // lines.
            if (maxVolume == 0)
            {
                // 没有取到数据，最大值为0
                return;
            }
            // Adds 10% headroom: with a maximum of 1000 the scale becomes 1100, so the tallest bar
            // reaches about 91% of the panel height; PaintScale ran earlier in the redraw and
            // shows the value before this step.
            maxVolume = maxVolume + maxVolume / 10;
            if (mlineFlag == 1)
            {
                for (int i = 0; i < minuteDatas.Count; i++)
                {
                    double v = double.Parse(minuteDatas.ElementAt(i).volume.name);
                    if (v <= 0)
                    {
                        v = 0;
                    }
                    double x1, x2, y1, y2;
                    // Bars are shifted 1 px right of the price point so they do not sit on the
                    // frame edge at minute 0.
                    x1 = PVLeft + i * dynamicGap + 1;
                    y1 = volume_Height;
                    x2 = x1;
                    // Each bar runs from the panel bottom up to v / maxVolume of its height.
                    y2 = volume_Height - volume_Height * v / maxVolume;
                    Line l = new Line();
                    l.X1 = x1;
                    l.X2 = x2;
                    l.Y1 = y1;
                    l.Y2 = y2;
                    l.StrokeThickness = 1.5;

                    l.Stroke = new SolidColorBrush(Colors.Yellow);

                    this.AmountCanvas.Children.Add(l);
                }
            }
        }

        private void btn_Info_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            string tag = (string)(btn.Tag);
            // Turns the minute text into four digits: "9:35" becomes "935" and then "0935", while
            // "13:05" becomes "1305".
            tag = tag.Replace(":", "");
            if (tag.Length == 3)
            {
                tag = "0" + tag;
            }
            // Assumes the current page registered in Config.PAGEINDEX is a StockDetailPage; any
            // other page makes this cast throw.
            StockDetailPage page1 = (StockDetailPage)Config.PAGEINDEX;
            page1.AlertNotice(this.stockID, null, tag);
        }

        private void PaintScale()
        {
            double height = 28;
            TextBlock scale = new TextBlock();
            scale.Foreground = new SolidColorBrush(Colors.White);
            scale.Text = midScale;
            scale.Height = height;
            // Centers the middle-price label on the half-height gridline.
            scale.SetValue(Canvas.TopProperty, (mline_Height / 2) - (scale.Height / 2));
            MlineCanvas.Children.Add(scale);
            for (int i = 0; i < ScalesOfUpPrice.Length; i++)
            {
                TextBlock tbUp = new TextBlock();
                // Reads index 1 - i, so it expects exactly two entries with the highest at index
                // 1; that one goes at the very top and index 0 goes centred on the quarter line
                // (H/4 - 14).
                tbUp.Text = ScalesOfUpPrice[1 - i];
                tbUp.Height = height;
                if (i == 0)
                {
                    tbUp.SetValue(Canvas.TopProperty, 0d);
                }
                else
                {
                    tbUp.SetValue(Canvas.TopProperty, mline_Height * i / 2 / ScalesOfUpPrice.Length - tbUp.Height / 2);
                }
                tbUp.Foreground = new SolidColorBrush(Colors.Red);
                MlineCanvas.Children.Add(tbUp);
            }
            for (int i = 0; i < ScalesOfDownPrice.Length; i++)
            {

                TextBlock tbDown = new TextBlock();
                tbDown.Text = ScalesOfDownPrice[i];
                tbDown.Height = height;

                if (i == 0)
                {
                    // The lowest label sits on the panel floor; the other entry is centred on the
                    // three-quarter line at 3H/4 - 14.
                    tbDown.SetValue(Canvas.TopProperty, mline_Height - tbDown.Height);
                }
                else
                {
                    tbDown.SetValue(Canvas.TopProperty, mline_Height / 2 / ScalesOfDownPrice.Length - tbDown.Height / 2 + mline_Height / 2);
                }
                tbDown.Foreground = new SolidColorBrush(Colors.Green);
                MlineCanvas.Children.Add(tbDown);
            }

            // 成交量
            TextBlock maxVolume1 = new TextBlock();
            string text = "";
            // Large values are shortened: 2,345,678 becomes 234.57 with the ten-thousand suffix,
            // and 250,000,000 becomes 2.5 with the hundred-million suffix; below 100,000 the raw
            // number is shown.
            if (this.maxVolume >= 100000 && this.maxVolume < 100000000)
            {
                text = Math.Round(this.maxVolume / 10000, 2) + "万";
            }
            else if (this.maxVolume >= 100000000)
            {
                text = Math.Round(this.maxVolume / 100000000, 2) + "亿";
            }
            else
            {
                text = "" + this.maxVolume;
            }
            maxVolume1.Text = text;
            maxVolume1.Height = height;
            maxVolume1.Foreground = new SolidColorBrush(Colors.Yellow);
            // A quarter of the label height (7 px) down from the top of the volume panel.
            maxVolume1.SetValue(Canvas.TopProperty, maxVolume1.Height / 4);
            AmountCanvas.Children.Add(maxVolume1);
        }
        #endregion

        #region 滑动
        /// <summary>
        /// mouse down event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MlineCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point currentMousePos = e.GetPosition(this.MlineCanvas);
            this.lastX = currentMousePos.X;
            // Recorded so that the first move event measures its jump from the touch point.
            this.lastY = currentMousePos.Y;
            DrawYB(currentMousePos);
        }

        private void MlineCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point currentMousePos = e.GetPosition(this.MlineCanvas);
            SetOnMoseMove(currentMousePos);
        }

        public void SetOnMoseMove(Point p)
        {
            double xDelta = Math.Abs(p.X - this.lastX);
            this.lastX = p.X;
            // A move larger than the limit is ignored for drawing, but lastX is still updated, so
            // the next small step from there redraws the crosshair.
            if (xDelta < ConfigStr.MOVING_SPEED_LIMIT)
            {
                DrawYB(p);
            }
        }
        #endregion

        #region 画y轴标注
        /// <summary>
        /// MouseLeftButtonDown of the info window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InfoWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tapping the info box hides it and both crosshair lines until the next touch.
            MlineCanvas.Children.Remove(infoWindow);
            MlineCanvas.Children.Remove(priceYB);
            AmountCanvas.Children.Remove(amountYB);
        }

        /// <summary>
        /// 点击坐标处画Y轴标尺并展示信息
        /// </summary>
        /// <param name="p"></param>
        private void DrawYB(Point p)
        {
            double xl;
            // Converts x to a minute index: with a 480 px panel and 240 slots, x = 101 gives k =
            // 50.
            int k = (int)(p.X * minDataNum / mline_Width);
            if (minuteDatas == null)
            {
                return;
            }
            if (minuteDatas.Count == 0)
            {
                return;
            }
            xl = p.X;
            // Touching past the last traded minute snaps the crosshair and the info box to the
            // latest data point.
            if (k >= minuteDatas.Count)
            {
                k = minuteDatas.Count - 1;
                xl = (k) * mline_Width / minDataNum;
            }
            // Remove and re-add puts the line last in the canvas children, so it draws over the
            // price lines.
            MlineCanvas.Children.Remove(priceYB);
            priceYB.X1 = priceYB.X2 = xl;
            MlineCanvas.Children.Add(priceYB);

            AmountCanvas.Children.Remove(amountYB);
            amountYB.X1 = amountYB.X2 = xl;
            AmountCanvas.Children.Add(amountYB);

            MlineCanvas.Children.Remove(infoWindow);
            // The box goes to the right edge when the touch is in the left half, or while data
            // covers no more than half the session; otherwise it goes to the left edge, keeping it
            // away from the finger and the drawn line.
            if (p.X < mline_Width / 2 || minuteDatas.Count <= mlineData.totalData / 2)  //正好是中点时放左边
            {
                infoWindow.SetValue(Canvas.LeftProperty, mline_Width - infoWindow.Width - 5);
            }
            else
            {
                double left = 0;
                infoWindow.SetValue(Canvas.LeftProperty, left);
            }
            infoWindow.Visibility = Visibility.Visible;
            MlineCanvas.Children.Add(infoWindow);
            // 时间
            windowTime.Text = minuteDatas.ElementAt(k).minute.name;
            windowTime.Foreground = new SolidColorBrush(Util.GetColorByID(minuteDatas.ElementAt(k).minute.color));
            // 价格
            windowPrice.Text = minuteDatas.ElementAt(k).newPrice.name;
            windowPrice.Foreground = new SolidColorBrush(Util.GetColorByID(minuteDatas.ElementAt(k).newPrice.color));
            // 涨幅
            windowIncrease.Text = minuteDatas.ElementAt(k).priceIncrease.name;
            windowIncrease.Foreground = new SolidColorBrush(Util.GetColorByID(minuteDatas.ElementAt(k).priceIncrease.color));
            // 均值
            this.windowAverage.Text = "" + Math.Round(this.smmaCurve.SMMA[k], 3);

            // Volume is formatted with the same thresholds as the scale label, but with a lot-unit
            // suffix and rounding for small values too.
            double amount = double.Parse(minuteDatas.ElementAt(k).volume.name);
            string text = "";
            if (amount >= 100000 && amount < 100000000)
            {
                text = Math.Round(amount / 10000, 2) + "万手";
            }
            else if (amount >= 100000000)
            {
                text = Math.Round(amount / 100000000, 2) + "亿手";
            }
            else
            {
                text = Math.Round(amount, 2) + "手";
            }
            // 成量
            windowAmount.Text = text;
            windowAmount.Foreground = new SolidColorBrush(Util.GetColorByID(minuteDatas.ElementAt(k).volume.color));
        }
        #endregion
    }
}
