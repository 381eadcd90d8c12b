/*
 * Quote header showing a stock's name, code, latest price, change, change percent, high and low,
 * plus an up, flat or down arrow. SetQuotoData takes the name/value list from StockNewPrice,
 * applies it on the UI thread and chooses by isKMine which of two panels is visible. SetValue
 * stores an index and shows the matching period label on the button, and the button opens a popup
 * built from those labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LORVILIA.Code.entity;
using LORVILIA.Code.util;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using LORVILIA.Code.config;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_Quote : UserControl
    {
        public ObservableCollection<LORVILIA.Code.entity.Model> m_ReviewList;
        int selectIndex = 0;
        /// <summary>
        /// Name, code and open price are fields, so a later update that lacks one of them keeps the
        /// previous value.
        /// </summary>
        private string stockName = "";
        private string stockNode = "";
        private string strOpenPrice = "";
        /// <summary>
        /// Period labels in order: daily, weekly, monthly, then 5, 15, 30 and 60 minutes.
        /// </summary>
        private string[] strKMineNum = { "日线", "周线", "月线", "五分钟", "十五分钟", "三十分钟", "六十分钟" };


        private PopupCotainer pc;
        public Ctrl_Quote()
        {
            InitializeComponent();
        }

        public void SetValue(int index)
        {
            selectIndex = index;
            // An index past the end keeps the old label; a negative one passes this check and
            // throws on the array access.
            if (index >= strKMineNum.Length)
            {
                return;
            }
            KMineShowBtn.Content = strKMineNum[index];
        }

        public void SetQuotoData(StockNewPrice stockNewPrice, bool isKMine)
        {
            // BeginInvoke queues the work on the UI thread, so this method can be called from a
            // network callback thread.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                if (isKMine)
                {
                    this.KMineShow.Visibility = System.Windows.Visibility.Visible;
                    this.KMineNoShow.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.KMineShow.Visibility = System.Windows.Visibility.Collapsed;
                    this.KMineNoShow.Visibility = System.Windows.Visibility.Visible;
                }

                string strOldPrice = "";
                List<StockPriceData> list = stockNewPrice.GetData();
                for (int i = 0; i < list.Count; i++)
                {
                    StockPriceData sdp = list[i];
                    // Names are matched exactly: latest price, change percent, change amount,
                    // name, code, high, low, previous close and today's open. Any other name is
                    // ignored.
                    switch (sdp.name)
                    {
                        case "最新价":
                            curPriceTextBlock.Text = sdp.value;
                            break;
                        case "涨幅":
                            // Zero and gains get an explicit sign: "1.5" shows as "+1.5%". A
                            // placeholder such as "--" gets none.
                            double percent;
                            if (double.TryParse(sdp.value, out percent) && percent >= 0)
                            {
                                increasePerText.Text =  "+"+ sdp.value + "%";
                            }
                            else
                            {
                                increasePerText.Text = sdp.value + "%";
                            }
                            break;
                        case "涨跌":
                            increaseValueText.Text = sdp.value;
                            break;
                        case "名称":
                            stockName = sdp.value;
                            break;
                        case "代码":
                            stockNode = "(" + sdp.value + ")";
                            // The color of the code entry is applied to the whole name line.
                            this.StockNameText.Foreground = new SolidColorBrush(Util.GetColorByID(sdp.color));
                            break;
                        case "最高价":
                            this.HighestText.Text = sdp.value;
                            this.HighestText.Foreground = new SolidColorBrush(Util.GetColorByID(sdp.color));
                            break;
                        case "最低价":
                            this.LowestText.Text = sdp.value;
                            this.LowestText.Foreground = new SolidColorBrush(Util.GetColorByID(sdp.color));
                            break;
                        case "昨收价":
                            // The previous close is local, so it must arrive in this same list for
                            // the arrow to be drawn.
                            strOldPrice = sdp.value;
                            break;
                        case "今开":
                            strOpenPrice = sdp.value;
                            break;
                        default:
                            break;
                    }
                   
                }
                StockNameText.Text = stockName + stockNode;
                if (!strOpenPrice.Equals("") && Convert.ToDouble(strOpenPrice) == 0)
                {
                    this.curPriceTextBlock.Text = "-";
                    this.increasePerText.Text = "-";
                    this.increaseValueText.Text = "-";
                    this.HighestText.Foreground = new SolidColorBrush(Colors.White);
                    this.LowestText.Foreground = new SolidColorBrush(Colors.White);
                    strOldPrice = "-";
                    return;
                }

                // The comparison uses the price text now on screen, which is the previous update's
                // value when this list carried no latest price. Example: 10.50 against a previous
                // close of 10.20 picks the up arrow.
                if (curPriceTextBlock.Text != null && !curPriceTextBlock.Text.Equals("") && !strOldPrice.Equals("") && strOldPrice != null)
                {
                    double curPrice = Convert.ToDouble(curPriceTextBlock.Text);
                    double oldPrice = Convert.ToDouble(strOldPrice);
                    if (curPrice > oldPrice)
                    {
                        // KLINE_COLOR 1 shows rises in red and falls in green; any other value
                        // swaps the two. Equal prices show the flat image.
                        if (UserConfig.KLINE_COLOR == 1)
                        {
                            UpOrDown.Source = new BitmapImage(new Uri("/Image/redUp.png", UriKind.Relative));
                        }
                        else
                        {
                            UpOrDown.Source = new BitmapImage(new Uri("/Image/greenUp.png", UriKind.Relative));
                        }
                    }
                    else if (curPrice == oldPrice)
                    {
                        UpOrDown.Source = new BitmapImage(new Uri("/Image/ping.png", UriKind.Relative));
                    }
                    else
                    {
                        if (UserConfig.KLINE_COLOR == 1)
                        {
                            UpOrDown.Source = new BitmapImage(new Uri("/Image/greenDown.png", UriKind.Relative));
                        }
                        else
                        {
                            UpOrDown.Source = new BitmapImage(new Uri("/Image/redDown.png", UriKind.Relative));
                        }
                    }
                }
            });

        }


        private void KMineShowBtn_Click(object sender, RoutedEventArgs e)
        {
            // An open popup is closed first, so only one is on screen.
            if (pc != null && pc.IsShown)
            {
                pc.Close();
            }
            // The popup opens over whichever page Config.PAGEINDEX holds at click time, not
            // necessarily the page containing this control.
            pc = new PopupCotainer(Config.PAGEINDEX);
            pc.Show(new PopPage(strKMineNum, true));
        }
    }
}
