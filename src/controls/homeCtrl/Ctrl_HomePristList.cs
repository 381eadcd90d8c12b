/*
 * Turns a StockArray into a scrollable list of quote rows, each showing a name, a latest price and
 * one of two change columns. SetHomePristData builds a bordered button for each cell and sizes the
 * name and price columns with SetColWidth. AddCtrl_Contrl then stacks the rows into a new
 * m_Scroll. Tapping a name or price opens the stock detail page, using the row's first data value
 * as the id. Tapping either change cell flips the static m_IsClick, which switches every row
 * between the two change columns; because the flag is static, the choice is shared by all
 * instances and reapplied on rebuild.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using LORVILIA.Code.entity;
using System.Windows;
using System.Windows.Media;
using LORVILIA.Code.util;
using System.Windows.Documents;
using Microsoft.Phone.Controls;

namespace LORVILIA.Code.controls.homeCtrl
{
    /// <summary>
    /// 某一常用指数值
    /// </summary>
    public class Ctrl_HomePristList
    {
        /// <summary>
        /// 滚动条空间
        /// </summary>
        public ScrollViewer m_Scroll;
        /// <summary>
        /// 容器
        /// </summary>
        public StackPanel m_Stackanel;
        /// <summary>
        /// 点击状态
        /// </summary>
        public static bool m_IsClick;
        /// <summary>
        /// 具体数据
        /// </summary>
        public List<List<Button>> m_ListButtons;
        /// <summary>
        /// The name and price buttons of every row, two per row in row order; both are wired to
        /// btn_Click. The list is replaced on each SetHomePristData call.
        /// </summary>
        public List<Button> m_ListButtons1;
        /// <summary>
        /// 股票名称 股票最新价 上涨/跌幅 涨跌标识
        /// </summary>
        public List<StockPrist> m_ListTextBlock = new List<StockPrist>();
        /// <summary>
        /// 数据绑定
        /// </summary>
        private StockArray stockArray;

        /// <summary>
        /// Slot 0 holds the padded width of the widest name and slot 1 that of the widest price,
        /// both recomputed by SetColWidth.
        /// </summary>
        public double[] m_ColWidth = new double[2];
        /// <summary>
        /// Text copies of each row's name, never added to a panel, kept only so that SetColWidth
        /// can read their widths; listText1 does the same for prices.
        /// </summary>
        public List<TextBlock> listText = new List<TextBlock>();

        public List<TextBlock> listText1 = new List<TextBlock>();
        /// <summary>
        /// 组件默认长度
        /// </summary>
        private readonly double m_Width = 40;

        /// <summary>
        /// Caps the width of the name and price buttons and borders; a Width set above this still
        /// lays out at 150.
        /// </summary>
        private readonly double m_MaxWidth = 150;

        private readonly double m_FontSize = 25;
        
          /// <summary>
        /// 设置大盘指数滚动条
        /// </summary>
        /// <param name="stockArray"></param>
        public void SetHomePristData(StockArray stockArray)
        {
            // Kept so that btn_Click can look up a row's code; a button's Tag is a row index into
            // whichever array was set last.
            this.stockArray = stockArray;
            // A new ScrollViewer is created on every call, so callers must read m_Scroll after
            // calling rather than keep the old instance.
            m_Scroll = new ScrollViewer();
            m_ListButtons = new List<List<Button>>();
            m_ListButtons1 = new List<Button>();
            m_ListTextBlock.Clear();
            listText.Clear();
            listText1.Clear();
            for (int i = 0; i < stockArray.dataList.Count; i++)
            {
                List<Button> list = new List<Button>();

                StockPrist prist = new StockPrist();

                // Cells are chosen by position: 0 is the code (no control), 1 the name, 2 the
                // price, 3 the change shown with "%" appended, and 4 the second change value;
                // later entries are ignored. Each row needs at least five data values with
                // matching numeric color entries, because SetColWidth and AddCtrl_Contrl index all
                // four cells of every row.
                for (int j = 0; j < stockArray.dataList[i].data.Count; j++)
                {
                    int colorId = 0;
                    Button btn;
                    switch (j)
                    {
                        case 0:
                            break;
                        case 1:
                            btn = new Button();
                            btn.Content = stockArray.dataList[i].data[1];
                            btn.Height = 57;
                            // The row index is boxed into Tag so that btn_Click can unbox it and
                            // find data[0] of the same row.
                            btn.Tag = i;
                            btn.FontSize = m_FontSize;
                            // int.Parse throws FormatException on a non-numeric color entry; the
                            // parsed id colors both the text and the border.
                            colorId = int.Parse(stockArray.dataList[i].color[1]);
                            btn.MaxWidth = m_MaxWidth;
                            btn.Foreground = new SolidColorBrush(Util.GetColorByID(colorId));
                            btn.Style = App.Current.Resources["ButtonStyle1"] as Style;
                            btn.Click += new RoutedEventHandler(btn_Click);

                            prist.m_StockName = new Border();
                            prist.m_StockName.BorderBrush = new SolidColorBrush(Util.GetColorByID(colorId));
                            prist.m_StockName.Height = 57;
                            prist.m_StockName.MaxWidth = m_MaxWidth;
                            prist.m_StockName.Margin = new Thickness(10, 0, 0, 10);
                            prist.m_StockName.Child = btn;

                            m_ListButtons1.Add(btn);

                            TextBlock txt = new TextBlock();
                            txt.Text = stockArray.dataList[i].data[1];
                            txt.FontSize = m_FontSize;
                            listText.Add(txt);
                            break;
                        case 2:
                            btn = new Button();
                            btn.Content = stockArray.dataList[i].data[2];
                            btn.Height = 57;
                            btn.Tag = i;
                            btn.FontSize = m_FontSize;
                            colorId = int.Parse(stockArray.dataList[i].color[2]);
                            btn.MaxWidth = m_MaxWidth;
                            btn.Foreground = new SolidColorBrush(Util.GetColorByID(colorId));
                            btn.Style = App.Current.Resources["ButtonStyle1"] as Style;
                            btn.Click += new RoutedEventHandler(btn_Click);

                            prist.m_StockNewPrice = new Border();
                            prist.m_StockNewPrice.BorderBrush = new SolidColorBrush(Util.GetColorByID(colorId));
                            prist.m_StockNewPrice.Height = 57;
                            prist.m_StockNewPrice.MaxWidth = m_MaxWidth;
                            prist.m_StockNewPrice.Margin = new Thickness(10, 0, 0, 10);
                            prist.m_StockNewPrice.Child = btn;

                            m_ListButtons1.Add(btn);

                            TextBlock txt1 = new TextBlock();
                            txt1.Text = stockArray.dataList[i].data[2];
                            txt1.FontSize = m_FontSize;
                            listText1.Add(txt1);
                            break;                            
                        case 3:
                            btn = new Button();
                            btn.Content = stockArray.dataList[i].data[3] + "%";
                            btn.Height = 57;
                            btn.Tag = i;
                            btn.FontSize = m_FontSize;
                            colorId = int.Parse(stockArray.dataList[i].color[3]);
                            // Change cells get a fixed width of 120, while the name and price
                            // widths come from SetColWidth.
                            btn.Width = 120;
                            btn.Foreground = new SolidColorBrush(Util.GetColorByID(colorId));
                            btn.Style = App.Current.Resources["ButtonStyle1"] as Style;
                            // This cell is not wired to btn_Click; it goes into the row's list,
                            // and AddCtrl_Contrl attaches the toggle handler to it instead.
                            prist.m_StockmarkUp = new Border();
                            prist.m_StockmarkUp.BorderBrush = new SolidColorBrush(Util.GetColorByID(colorId));
                            prist.m_StockmarkUp.BorderThickness = new Thickness(2, 2, 2, 2);
                            prist.m_StockmarkUp.Height = 57;
                            prist.m_StockmarkUp.Width = 120;
                            prist.m_StockmarkUp.Margin = new Thickness(10, 0, 0, 10);
                            prist.m_StockmarkUp.Child = btn;
                            // This button becomes m_ListButtons[i][0], and the case 4 button
                            // becomes m_ListButtons[i][1].
                            list.Add(btn);
                            break;
                        case 4:
                            btn = new Button();
                            btn.Content = stockArray.dataList[i].data[4];
                            btn.Height = 57;
                            btn.FontSize = m_FontSize;
                            colorId = int.Parse(stockArray.dataList[i].color[4]);
                            btn.Width = 120;
                            btn.Foreground = new SolidColorBrush(Util.GetColorByID(colorId));
                            btn.Style = App.Current.Resources["ButtonStyle1"] as Style;                            
                            prist.m_StockupDown = new Border();
                            prist.m_StockupDown.BorderBrush = new SolidColorBrush(Util.GetColorByID(colorId));
                            prist.m_StockupDown.BorderThickness = new Thickness(2, 2, 2, 2);
                            prist.m_StockupDown.Height = 57;
                            prist.m_StockupDown.Width = 120;
                            prist.m_StockupDown.Margin = new Thickness(10, 0, 0, 10);
                            prist.m_StockupDown.Child = btn;                            
                            list.Add(btn);
                            break;
                        default:
                            break;
                    }
                }
                m_ListButtons.Add(list);
                m_ListTextBlock.Add(prist);
            }
            // Widths are set on the borders first, and then the borders are placed into row
            // panels.
            SetColWidth(m_ListTextBlock);
            AddCtrl_Contrl();
        }

        void btn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Only name and price buttons reach here, and both carry the row index in Tag.
            int index = (int)button.Tag;
            button.BorderThickness = new Thickness(1, 1, 1, 1);
            Util.D(index);
            PhoneApplicationFrame frame = (App.Current as App).RootFrame;
            // For example, a button with Tag 2 navigates with data[0] of the third row as the id
            // query value.
            string code = stockArray.dataList[index].data[0];
            frame.Navigate(new Uri("/Code/view/stock/StockDetailPage.xaml" + "?id=" + code, UriKind.Relative));
        }

        /// <summary>
        /// 添加该指数控件
        /// </summary>
        public void AddCtrl_Contrl()
        {
            StackPanel panelAll = new StackPanel();
            panelAll.Orientation = Orientation.Vertical;

            for (int i = 0; i < m_ListTextBlock.Count; i++)
            {
                // Reapplies the shared flag on every rebuild: false shows m_StockmarkUp and true
                // shows m_StockupDown.
                if (!m_IsClick)
                {
                    m_ListTextBlock[i].m_StockmarkUp.Visibility = Visibility.Visible;
                    m_ListTextBlock[i].m_StockupDown.Visibility = Visibility.Collapsed;
                }
                else
                {
                    m_ListTextBlock[i].m_StockmarkUp.Visibility = Visibility.Collapsed;
                    m_ListTextBlock[i].m_StockupDown.Visibility = Visibility.Visible;
                }
                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Horizontal;

                // Each border becomes a child of this new row panel; because an element can have
                // only one parent, these must be the fresh borders from the same SetHomePristData
                // call.
                panel.Children.Add(m_ListTextBlock[i].m_StockName);
                panel.Children.Add(m_ListTextBlock[i].m_StockNewPrice);
                panel.Children.Add(m_ListTextBlock[i].m_StockmarkUp);
                panel.Children.Add(m_ListTextBlock[i].m_StockupDown);
                // Both change buttons get the toggle, so tapping whichever one is visible switches
                // the column.
                m_ListButtons[i][0].Click += new RoutedEventHandler(Ctrl_HomePristList_Click);
                m_ListButtons[i][1].Click += new RoutedEventHandler(Ctrl_HomePristList_Click);
                panelAll.Children.Add(panel);                              
            }

           
            m_Scroll.Content = panelAll;
        }

        void Ctrl_HomePristList_Click(object sender, RoutedEventArgs e)
        {
            // Switches every row at once, whichever row was tapped, and stores the choice in the
            // static flag for later rebuilds.
            if (!m_IsClick)
            {
                m_IsClick = true; 
                for (int i = 0; i < m_ListTextBlock.Count; i++)
                {
                    m_ListTextBlock[i].m_StockmarkUp.Visibility = Visibility.Collapsed; 
                    m_ListTextBlock[i].m_StockupDown.Visibility = Visibility.Visible;
                }
            }
            else
            {
                m_IsClick = false;
                for (int i = 0; i < m_ListTextBlock.Count; i++)
                {
                    m_ListTextBlock[i].m_StockmarkUp.Visibility = Visibility.Visible; 
                    m_ListTextBlock[i].m_StockupDown.Visibility = Visibility.Collapsed;
                }
            }

        }
        /// <summary>
        /// 设置指数列宽-满宽
        /// </summary>
        /// <param name="m_ListTextBlock"></param>
        private void SetColWidth(List<StockPrist> m_ListTextBlock)
        {
            // The array is a field reused across calls, so it is zeroed first; otherwise widths
            // from an earlier, wider data set would remain.
            for (int i = 0; i < m_ColWidth.Length; i++){
                m_ColWidth[i] = 0;
            }
            for (int i = 0; i < m_ListTextBlock.Count; i++)
            {
                // Keeps the running maximum of measured width plus 40; for example, names 60 and
                // 85 wide give 100 and then 125, so column 0 becomes 125.
                if (listText[i].ActualWidth + m_Width > m_ColWidth[0])
                {
                    // The padded width is stored, so each row is compared with its padding.
                    m_ColWidth[0] = listText[i].ActualWidth + m_Width; 
                }
                if (listText1[i].ActualWidth + m_Width > m_ColWidth[1])
                {
                    m_ColWidth[1] = listText1[i].ActualWidth + m_Width;
                }
            } 
            // Every row gets the same name and price widths so that the columns line up, subject
            // to the 150 MaxWidth cap.
            for (int i = 0; i < m_ListTextBlock.Count; i++)
            {
                m_ListTextBlock[i].m_StockName.Width = m_ColWidth[0];
                m_ListTextBlock[i].m_StockNewPrice.Width = m_ColWidth[1];
            }

        }
        /// <summary>
        /// 某一常用指数值-状态
        /// </summary>
        public class StockPrist
        {
            /// <summary>
            /// 股票名称
            /// </summary>
            public Border m_StockName;
            /// <summary>
            /// 股票最新价
            /// </summary>
            public Border m_StockNewPrice;
            /// <summary>
            /// 上涨/跌幅
            /// </summary>
            public Border m_StockmarkUp;
            /// <summary>
            /// 涨跌标识
            /// </summary>
            public Border m_StockupDown;
        }
    }
}
