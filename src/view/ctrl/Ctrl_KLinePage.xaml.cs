/*
 * Shows one stock's quote header (Ctrl_Quote) above a K-line chart (Kline). The constructor only
 * stores the ID and sizes and creates a StockNewPriceServer whose callback is GetNewPriceData.
 * Both child controls are built in UserControl_Loaded, so ShowKlineType, GetNewPriceData and
 * SetMouseMove depend on Loaded having run. Show asks the server for the latest price, and the
 * reply goes to the header through GetNewPriceData.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LORVILIA.Code.entity;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.config;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_KLinePage : UserControl
    {
        /// <summary>
        /// Always true in this class and passed unchanged to Ctrl_Quote.SetQuotoData.
        /// </summary>
        private bool isKMine = true;
        public Ctrl_Quote ctrl_Quote; 
        public Kline kline;
        private string stockID;
        private StockNewPriceServer stockNewPriceServer;

        /// <summary>
        /// Holds the code string last chosen by ShowKlineType, not the selector index.
        /// </summary>
        private string klineType="0";

        private double klineWidth;
        private double klineHeight;

        public Ctrl_KLinePage(string stockID, double width, double height)
        {
            InitializeComponent();
            this.stockID = stockID;
            this.klineWidth = width;
            // The chart gets 85% of the given height, so 600 becomes 510; the width passes through
            // unchanged.
            this.klineHeight = height * 8.5 / 10;
            stockNewPriceServer = new StockNewPriceServer(this.GetNewPriceData);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing before adding means a repeated Loaded replaces the quote and chart controls
            // instead of stacking new ones on top.
            this.TopGrid.Children.Clear();
            ctrl_Quote = new Ctrl_Quote();
            this.TopGrid.Children.Add(ctrl_Quote);

            this.KlineGrid.Children.Clear();
            kline = new Kline(this.stockID,klineWidth, klineHeight);
            this.KlineGrid.Children.Add(kline);

            Show();
            ShowKlineType(0);
        }

        /// <summary>
        /// 显示具体类型K线
        /// </summary>
        public void ShowKlineType(int type)
        {
            // Maps selector index 0 to 6 to the code string that Kline.Show receives, while
            // ctrl_Quote gets the raw index. An index outside 0 to 6 uses the same code as 0: for
            // example, 9 gives "3", but 9 itself still goes to ctrl_Quote.
            string kType = "";
            switch (type) { 
                case 0:
                    kType = "3";
                    break;
                case 1:
                    kType = "11";
                    break;
                case 2:
                    kType = "12";
                    break;
                case 3:
                    kType = "7";
                    break;
                case 4:
                    kType = "8";
                    break;
                case 5:
                    kType = "9";
                    break;
                case 6:
                    kType = "10";
                    break;
                default:
                    kType = "3";
                    break;
            }
            this.klineType = kType;
            this.ctrl_Quote.SetValue(type);
            this.kline.Show(klineType);
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        public void Show()
        {
            // Without an ID no request is made and the header keeps its current values.
            if (this.stockID != null) {
                stockNewPriceServer.Run(this.stockID);
            }
        }

        private void GetNewPriceData(StockNewPrice infoList)
        {
            // Only the header is updated from the price reply; the chart is not touched here.
            this.ctrl_Quote.SetQuotoData(infoList,isKMine);
        }

        /// <summary>
        /// 设置鼠标光标
        /// </summary>
        /// <param name="p"></param>
        public void SetMouseMove(Point p)
        {
            // Before Loaded the chart does not exist, so pointer moves are ignored.
            if (kline != null)
            {
                kline.SetOnMoseMove(p);
            }
        }
    }
}
