/*
 * Shows one of three quote panels (the order-book grid, the detail fields and the trade list) at a
 * time and fills them from data pushed in by callers. SetColor is the single place that switches
 * panels: it shows the grid for an index and colours that index's button orange. The index changes
 * through button clicks or a tap on pxcGrid, which cycles 0→1→2→0. When IsZhishu(true) is set,
 * every route except Xiang_Click goes through NoClick instead, which hides two buttons and pins
 * the view to index 1. The three public setters queue their work on the UI dispatcher, and
 * SetMingxiData reads the text SetQuotoData leaves in XiangxiJinkai to decide whether to build
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LORVILIA.Code.entity;
using LORVILIA.Code.util;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_Particular : UserControl
    {
        /// <summary>
        /// Header captions for the three trade-list columns, indexed by column number j in
        /// SetMingxiData, so at most three columns can get a caption.
        /// </summary>
        string[] strTitle = { "时间","价格","量" };
        public Ctrl_Particular()
        {
            InitializeComponent();
            // Down and up are both needed: the down handler records the start point and the up
            // handler compares against it to tell a tap from a drag.
            this.pxcGrid.MouseLeftButtonDown+=pxcGrid_MouseLeftButtonDown;
            this.pxcGrid.MouseLeftButtonUp += pxcGrid_MouseLeftButtonUp;
        }
        /// <summary>
        /// Treats a release within 3 pixels of the press point on both axes as a tap and advances
        /// to the next panel. For example, a press at (10,10) and release at (12,11) is a tap, but
        /// a release at (13,10) is not, because the test is strictly less than 3.
        /// </summary>
        private void pxcGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(pxcGrid);
            // In restricted mode a release always forces panel 1, whatever the distance moved.
            if (IsBool)
            {
                NoClick();
                return;
            }
            if (Math.Abs(point.X - pxcPressDownPoint.X) < 3 && Math.Abs(point.Y - pxcPressDownPoint.Y) < 3)
            {
                // Wraps after the last of the three panels, so the sequence is 0→1→2→0.
                pxcID++;
                if (pxcID == 3)
                {
                    pxcID = 0;
                }
                SetColor(pxcID);
            }
        }
        /// <summary>
        /// Index of the panel currently shown: 0 is PanKouGrid, 1 is XiangxiGrid, 2 is MingxiGrid,
        /// matching the cases in SetColor.
        /// </summary>
        private int pxcID = 0;
        /// <summary>
        /// Position from the last left-button press on pxcGrid, relative to pxcGrid; only
        /// meaningful after a press, since the up handler reads it without checking.
        /// </summary>
        private Point pxcPressDownPoint;
        /// <summary>
        /// Restricted-mode flag; while true, taps, the Pan and Ming clicks and Loaded all go to
        /// NoClick.
        /// </summary>
        private bool IsBool = false;
        /// <summary>
        /// Only stores the flag; the buttons are not hidden until the next click, tap or Loaded
        /// reaches NoClick.
        /// </summary>
        public void IsZhishu(bool isTmp)
        {
            IsBool = isTmp;
        }
        /// <summary>
        /// Records the press point in pxcGrid coordinates so the release handler can measure
        /// movement in the same space.
        /// </summary>
        private void pxcGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pxcPressDownPoint = e.GetPosition(pxcGrid);
        }
        #region 导航按钮
        /// <summary>
        /// Selects panel 1 with no restricted-mode check, since panel 1 is the one restricted mode
        /// allows anyway.
        /// </summary>
        private void Xiang_Click(object sender, RoutedEventArgs e)
        {
            pxcID = 1;
            SetColor(pxcID);
        }
        /// <summary>
        /// Selects panel 0 unless restricted mode is on, in which case the view is pinned to panel
        /// 1.
        /// </summary>
        private void Pan_Click(object sender, RoutedEventArgs e)
        {
            if (IsBool)
            {
                NoClick();
                return;
            }
            pxcID = 0;
            SetColor(pxcID);
        }
        /// <summary>
        /// Restricted-mode view: the pan and ming buttons are made transparent and the detail panel
        /// (index 1) is forced. Opacity 0 leaves them in the layout, and nothing here restores
        /// their opacity if the flag is later cleared.
        /// </summary>
        private void NoClick()
        {
            pan.Opacity = 0;
            ming.Opacity = 0;
            pxcID = 1;
            SetColor(pxcID);

        }
        /// <summary>
        /// Selects panel 2 unless restricted mode is on.
        /// </summary>
        private void Ming_Click(object sender, RoutedEventArgs e)
        {
            if (IsBool)
            {
                NoClick();
                return;
            }
            pxcID = 2;
            SetColor(pxcID);
        }
        /// <summary>
        /// Shows exactly one of the three grids and colours only its matching button orange. An
        /// index outside 0–2 changes nothing.
        /// </summary>
        private void SetColor(int nID)
        {
            switch (nID)
            {
                case 0:
                    XiangxiGrid.Visibility = System.Windows.Visibility.Collapsed;
                    MingxiGrid.Visibility = System.Windows.Visibility.Collapsed;
                    PanKouGrid.Visibility = System.Windows.Visibility.Visible;
                    xiang.Foreground = new SolidColorBrush(Colors.White);
                    pan.Foreground = new SolidColorBrush(Colors.Orange);
                    ming.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case 1:
                    XiangxiGrid.Visibility = System.Windows.Visibility.Visible;
                    MingxiGrid.Visibility = System.Windows.Visibility.Collapsed;
                    PanKouGrid.Visibility = System.Windows.Visibility.Collapsed;
                    xiang.Foreground = new SolidColorBrush(Colors.Orange);
                    pan.Foreground = new SolidColorBrush(Colors.White);
                    ming.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case 2:
                    XiangxiGrid.Visibility = System.Windows.Visibility.Collapsed;
                    MingxiGrid.Visibility = System.Windows.Visibility.Visible;
                    PanKouGrid.Visibility = System.Windows.Visibility.Collapsed;
                    xiang.Foreground = new SolidColorBrush(Colors.White);
                    pan.Foreground = new SolidColorBrush(Colors.White);
                    ming.Foreground = new SolidColorBrush(Colors.Orange);
                    break;
            }
        }
        #endregion
        #region 设置行情数据
        /// <summary>
        /// Copies named quote fields onto the detail text blocks, each with a colour from
        /// Util.GetColorByID. Fields whose name matches no case are ignored, and a field missing
        /// from the data keeps its previous text.
        /// </summary>
        public void SetQuotoData(StockNewPrice stockNewPrice)
        {
            // BeginInvoke queues the update on the UI thread and returns at once, so callers on
            // other threads can use it. The controls change later, in queue order.
            Deployment.Current.Dispatcher.BeginInvoke(()=>
                {

                    List<StockPriceData> pData = stockNewPrice.GetData();
                    for (int i = 0; i < pData.Count; i++)
                    {
                        StockPriceData obj = pData[i];
                        // Matching is by exact label text, so any other spelling in the data falls
                        // through with no effect.
                        switch (obj.name)
                        {
                            case "最新价":
                                XiangxiXin.Text = obj.value;
                                XiangxiXin.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "昨收价":
                                XiangxiZuo.Text = obj.value;
                                XiangxiZuo.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "涨幅":
                                // Positive and zero changes get an explicit "+" sign, for example
                                // 1.25 becomes "+1.25%". A placeholder such as "--" gets no sign.
                                double percent;
                                if (double.TryParse(obj.value, out percent) && percent >= 0)
                                {
                                    XiangxiZhangfu.Text = "+" + obj.value+"%";
                                }
                                else
                                {
                                    XiangxiZhangfu.Text = obj.value + "%";
                                }
                                XiangxiZhangfu.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "涨跌":
                                XiangxiZhangdie.Text = obj.value;
                                XiangxiZhangdie.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "振幅":
                                XiangxiZhengfu.Text = obj.value;
                                XiangxiZhengfu.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "量比":
                                XiangxiLiangbi.Text = obj.value;
                                XiangxiLiangbi.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "委比":
                                XiangxiWeibi.Text = obj.value;
                                XiangxiWeibi.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "总量":
                                XiangxiZongl.Text = obj.value;
                                XiangxiZongl.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "金额":
                                XiangxiJine.Text = obj.value;
                                XiangxiJine.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "最高价":
                                XiangxiZuigao.Text = obj.value;
                                XiangxiZuigao.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "最低价":
                                XiangxiZuidi.Text = obj.value;
                                XiangxiZuidi.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                            case "今开":
                                XiangxiJinkai.Text = obj.value;
                                XiangxiJinkai.Foreground = new SolidColorBrush(Util.GetColorByID(obj.color));
                                break;
                        }
                    }
                    // Runs after the loop so it overrides whatever the loop set. When the open
                    // value is empty, "-" or numerically zero, every field is reset to a
                    // placeholder.
                    if(XiangxiJinkai.Text != null && XiangxiJinkai.Text == "" || XiangxiJinkai.Text == "-" || Convert.ToDouble(XiangxiJinkai.Text) == 0)
                    {
                        // Setting XiangxiJinkai to "-" below is also the signal SetMingxiData
                        // checks before building the trade list.
                        XiangxiXin.Text = "-";
                        XiangxiXin.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiZuo.Text = "-";
                        XiangxiZuo.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiZhangfu.Text = "-";
                        XiangxiZhangfu.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiZhangdie.Text = "-";
                        XiangxiZhangdie.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiZhengfu.Text = "-";
                        XiangxiZhengfu.Foreground = new SolidColorBrush(Colors.White);
                        // The count-style fields reset to "0" or "0.00" rather than "-".
                        XiangxiLiangbi.Text = "0.00";
                        XiangxiLiangbi.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiWeibi.Text = "-";
                        XiangxiWeibi.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiZongl.Text = "0";
                        XiangxiZongl.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiJine.Text = "0";
                        XiangxiJine.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiZuigao.Text = "-";
                        XiangxiZuigao.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiZuidi.Text = "-";
                        XiangxiZuidi.Foreground = new SolidColorBrush(Colors.White);
                        XiangxiJinkai.Text = "-";
                        XiangxiJinkai.Foreground = new SolidColorBrush(Colors.White);
                    }
                } 
                );
        }
        #endregion
        #region 设置明细数据
        /// <summary>
        /// Rebuilds the trade list from scratch on every call: row 0 holds the captions, then one
        /// row per item. Rows are filled in reverse, so the last item in infoList appears first
        /// under the header.
        /// </summary>
        public void SetMingxiData(List<BargainDetailObj> infoList)
        {
            // Queued on the same dispatcher as SetQuotoData, so the "-" check sees the open value
            // from any quote update queued earlier.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Children, rows and columns are all cleared first, so an early return or an
                    // empty list leaves an empty grid rather than stale rows.
                    MingxiGrid.Children.Clear();
                    MingxiGrid.RowDefinitions.Clear();
                    MingxiGrid.ColumnDefinitions.Clear();
                    // A "-" open value means SetQuotoData reset the quote, so no trades are shown.
                    if (XiangxiJinkai.Text != null && XiangxiJinkai.Text == "-")
                    {
                        return;
                    }

                    if (infoList.Count > 0)
                    {
                        // Columns are sized 17:23:23 in star units, so the first column gets 17/63
                        // of the width.
                        ColumnDefinition coll0 = new ColumnDefinition();
                        coll0.Width = new GridLength(17, GridUnitType.Star);
                        MingxiGrid.ColumnDefinitions.Add(coll0);
                        ColumnDefinition coll = new ColumnDefinition();
                        coll.Width = new GridLength(23, GridUnitType.Star);
                        MingxiGrid.ColumnDefinitions.Add(coll);
                        ColumnDefinition coll1 = new ColumnDefinition();
                        coll1.Width = new GridLength(23, GridUnitType.Star);
                        MingxiGrid.ColumnDefinitions.Add(coll1);
                        // Fixed 30-pixel header row at index 0; item rows start at index 1.
                        RowDefinition rowl = new RowDefinition();
                        rowl.MinHeight = 30;
                        rowl.Height = new GridLength(30);
                        MingxiGrid.RowDefinitions.Add(rowl);
                        double dHeigth = 30;
                        // i counts display rows top to bottom. The values come from item
                        // Count-1-i, so with 3 items, row 1 shows infoList[2] and row 3 shows
                        // infoList[0].
                        for (int i = 0; i <= infoList.Count - 1; i++)
                        {

                            RowDefinition rows = new RowDefinition();
                            rows.MinHeight = 30;
                            rows.Height = new GridLength(dHeigth);
                            MingxiGrid.RowDefinitions.Add(rows);
                            // The column count comes from infoList[i] while the values come from
                            // infoList[Count-1-i], so every item is expected to have the same
                            // number of columns.
                            for (int j = 0; j < infoList[i].dataList.Count; j++)
                            {
                                // Captions are added once, during the first item row, one per
                                // column.
                                if (i == 0)
                                {
                                    TextBlock txtBlocktitle = new TextBlock();
                                    txtBlocktitle.Text = strTitle[j];
                                    txtBlocktitle.Foreground=new SolidColorBrush(Colors.White);
                                    txtBlocktitle.HorizontalAlignment = HorizontalAlignment.Left;
                                    // The third column is right-aligned in both the header and the
                                    // rows; the others are left-aligned.
                                    if (j == 2)
                                    {
                                        txtBlocktitle.HorizontalAlignment = HorizontalAlignment.Right;
                                    }
                                    Grid.SetRow(txtBlocktitle, 0);
                                    Grid.SetColumn(txtBlocktitle, (Int32)j);
                                    MingxiGrid.Children.Add(txtBlocktitle);

                                }
                                TextBlock txtBlock = new TextBlock();
                                txtBlock.Foreground = new SolidColorBrush(Util.GetColorByID(infoList[infoList.Count - 1 - i].dataList[j].color));
                                string strValue = infoList[infoList.Count - 1 - i].dataList[j].name;
                                // The first column holds a time string: the last two characters
                                // are dropped, then a colon goes before the remaining last two.
                                // For example "093015" becomes "0930" and then "09:30". The string
                                // must be at least four characters long.
                                if (j == 0)
                                {
                                    strValue = strValue.Substring(0, strValue.Length - 2);
                                    strValue = strValue.Insert(strValue.Length - 2, ":");
                                }
                                txtBlock.Text = strValue;
                                if (j == 2)
                                {
                                    txtBlock.HorizontalAlignment = HorizontalAlignment.Right;
                                }
                                else
                                {
                                    txtBlock.HorizontalAlignment = HorizontalAlignment.Left;
                                }
                                // Offset by one so data rows sit below the caption row.
                                Grid.SetRow(txtBlock, i + 1);
                                Grid.SetColumn(txtBlock, (Int32)j);
                                MingxiGrid.Children.Add(txtBlock);

                            }
                        }
                    }

                }
                );
        }
        #endregion
        #region 设置盘口
        /// <summary>
        /// Fills the ten-level order book from a flat list laid out in groups of three. For level
        /// k, entry 3k+1 is the price and 3k+2 the quantity; entry 3k is not read here.
        /// </summary>
        public void SetPankouData(List<MinuteDataColor> bsList)
        {
            Deployment.Current.Dispatcher.BeginInvoke(()=>
                {
                // Any list length other than exactly 30 is ignored, and the previous values stay
                // on screen.
                if (bsList.Count == 30)
                {
                    // Groups 5 through 9 (entries 15–29) fill PanMai1 to PanMai5. For example,
                    // group 7 gives entries 22 and 23, which go to PanMai3 and PanMai3Num.
                    PanMai5.Text = bsList[28].name;
                    PanMai5.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[28].color));
                    PanMai4.Text = bsList[25].name;
                    PanMai4.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[25].color));
                    PanMai3.Text = bsList[22].name;
                    PanMai3.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[22].color));
                    PanMai2.Text = bsList[19].name;
                    PanMai2.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[19].color));
                    PanMai1.Text = bsList[16].name;
                    PanMai1.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[16].color));
                    // Groups 0 through 4 (entries 0–14) fill PanMaiM1 to PanMaiM5. For example,
                    // group 0 gives entries 1 and 2, which go to PanMaiM1 and PanMaiM1Num.
                    PanMaiM1.Text = bsList[1].name;
                    PanMaiM1.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[1].color));
                    PanMaiM2.Text = bsList[4].name;
                    PanMaiM2.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[4].color));
                    PanMaiM3.Text = bsList[7].name;
                    PanMaiM3.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[7].color));
                    PanMaiM4.Text = bsList[10].name;
                    PanMaiM4.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[10].color));
                    PanMaiM5.Text = bsList[13].name;
                    PanMaiM5.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[13].color));
                    PanMai5Num.Text = bsList[29].name;
                    PanMai5Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[29].color));
                    PanMai4Num.Text = bsList[26].name;
                    PanMai4Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[26].color));
                    PanMai3Num.Text = bsList[23].name;
                    PanMai3Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[23].color));
                    PanMai2Num.Text = bsList[20].name;
                    PanMai2Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[20].color));
                    PanMai1Num.Text = bsList[17].name;
                    PanMai1Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[17].color));
                    PanMaiM1Num.Text = bsList[2].name;
                    PanMaiM1Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[2].color));
                    PanMaiM2Num.Text = bsList[5].name;
                    PanMaiM2Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[5].color));
                    PanMaiM3Num.Text = bsList[8].name;
                    PanMaiM3Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[8].color));
                    PanMaiM4Num.Text = bsList[11].name;
                    PanMaiM4Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[11].color));
                    PanMaiM5Num.Text = bsList[14].name;
                    PanMaiM5Num.Foreground=new SolidColorBrush(Util.GetColorByID(bsList[14].color));
                }
                });
        }
        #endregion

        /// <summary>
        /// Applies the current state once the control loads: restricted mode pins panel 1,
        /// otherwise the panel at pxcID is shown. At first load that is panel 0.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsBool)
            {
                NoClick();
                return;
            }
            SetColor(pxcID);
        }
                          
    }
}
