/*
 * Builds a frozen-pane stock table from a StockArray and lays it out on m_PristGrid as a 2x2 grid.
 * The top-left cell holds the fixed title, the top-right a horizontally scrolling title row, the
 * bottom-left the name/code column and the bottom-right the scrolling data cells. SetStockListData
 * drives the work in order: ClearGrid creates the controls, SetTitleShow builds the titles, column
 * widths are measured, SetLayout sizes the outer grid, and AddCtrl_StockList fills the panes. A
 * transparent overlay ScrollViewer covers all four panes. Its offsets are copied to the other
 * viewers on every layout pass, and its invisible per-row buttons handle taps.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LORVILIA.Code.entity;
using LORVILIA.Code.util;

namespace LORVILIA.Code.controls.manageCtrl
{
    /// <summary>
    /// Subclasses can override SetTitleShow, DrawTitle, AddTitleBtnClick and
    /// OnclickBtnToScrollTitle to change titles, title styling and title or row tap behaviour.
    /// </summary>
    public class Ctrl_StockList
    {

        /// <summary>
        /// Overlay viewer that spans the whole table and receives touch input; its offsets drive
        /// the title, first-column and content viewers.
        /// </summary>
        public ScrollViewer m_ScrollView;
        public List<TextBlock> m_ListTitle;
        /// <summary>
        /// One list of TextBlocks per data row, indexed like dataList. Cell 0 is the code shown
        /// under the name, cell 1 is the name, and cells 2 and up are data columns.
        /// </summary>
        public List<List<TextBlock>> m_StockListContent;
        /// <summary>
        /// Width per title column, indexed like titleList; SetLayout and DrawTitle also read index
        /// 1 and up from it.
        /// </summary>
        public double[] m_ColWidth;
        public List<Image> m_ImageList;
        /// <summary>
        /// Top-left cell holding only the title at index 1, which stays put while the other titles
        /// scroll.
        /// </summary>
        public Grid m_FixedGrid;
        public ScrollViewer m_TitleScroll;
        public Grid m_TitleGrid;
        public ScrollViewer m_FirstColumnScroll;
        public Grid m_FirstColumnGrid;
        public ScrollViewer m_PristContentScroll;
        public Grid m_PristContentGrid;
        public Grid m_PristGrid;
        /// <summary>
        /// Padding added to each measured text width when sizing a column.
        /// </summary>
        protected readonly double m_Width = 30.0;
        protected readonly double m_MaxWidth = 200.0;
        protected readonly double m_LineHeight = 40.0;
        protected readonly double m_FontSize = 25.0;

        /// <summary>
        /// Row index of the last tapped overlay button, taken from its Tag.
        /// </summary>
        private int m_Index = -1;
        /// <summary>
        /// Copied from StockArray.moreFlag; tapping a row navigates to the detail page only when
        /// this is 1.
        /// </summary>
        private int adFlag = -1;

        #region [邦定控件与数据进行创建]

        /// <summary>
        /// 构造函数
        /// </summary>
        public Ctrl_StockList()
        {

        }

        /// <summary>
        /// 添加控件到grid上
        /// </summary>
        public void AddChildCtrl()
        {
            // Insertion order sets z-order, so m_ScrollView, added last, lies on top of the four
            // panes and receives the taps and drags.
            m_PristGrid.Children.Add(this.m_FixedGrid);
            m_PristGrid.Children.Add(this.m_TitleScroll);
            m_PristGrid.Children.Add(this.m_FirstColumnScroll);
            m_PristGrid.Children.Add(this.m_PristContentScroll);
            m_PristGrid.Children.Add(this.m_ScrollView);
        }

        /// <summary>
        /// 当滚动条进行滚动时，对其他滚动条进行设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_Scroll_LayoutUpdated(object sender, EventArgs e)
        {
            // The title row follows only horizontal scrolling and the first column only vertical
            // scrolling, so both stay aligned with the content pane.
            m_TitleScroll.ScrollToHorizontalOffset(m_ScrollView.HorizontalOffset);
            m_FirstColumnScroll.ScrollToVerticalOffset(m_ScrollView.VerticalOffset);
            m_PristContentScroll.ScrollToHorizontalOffset(m_ScrollView.HorizontalOffset);
            m_PristContentScroll.ScrollToVerticalOffset(m_ScrollView.VerticalOffset);
        }

        /// <summary>
        /// 前期清理数据工作
        /// </summary>
        public void ClearGrid()
        {
            // Every call replaces all grids and scroll viewers with new instances, so a caller
            // must read m_PristGrid again after SetStockListData to show the rebuilt table.
            m_FixedGrid = new Grid();
            m_TitleGrid = new Grid();
            m_FirstColumnGrid = new Grid();
            m_PristContentGrid = new Grid();
            m_PristGrid = new Grid();
            m_ListTitle = new List<TextBlock>();
            m_StockListContent = new List<List<TextBlock>>();

            this.m_ScrollView = new ScrollViewer();
            m_ScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            m_ScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.m_TitleScroll = new ScrollViewer();
            m_TitleScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            m_TitleScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            this.m_FirstColumnScroll = new ScrollViewer();
            m_FirstColumnScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            m_FirstColumnScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.m_PristContentScroll = new ScrollViewer();
            m_PristContentScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            m_PristContentScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // Subscribing on the fresh overlay viewer keeps the other panes in sync with it after
            // each rebuild.
            this.m_ScrollView.LayoutUpdated += new EventHandler(m_Scroll_LayoutUpdated);
            AddChildCtrl();
            m_ListTitle.Clear();
            m_StockListContent.Clear();
        }

        /// <summary>
        /// 设置和绑定数据，原理是想数据单元添加到list容器中，在集中一次性添加到cell布局上面，
        /// 这样子的话效率会提高很多
        /// </summary>
        /// <param name="stockArray"></param>
        public void SetStockListData(StockArray stockArray)
        {
            this.ClearGrid();
            // Set before the null check, so the navigation flag updates even when no table is
            // built.
            this.adFlag = stockArray.moreFlag;

            // Without titles the method stops after ClearGrid, leaving m_PristGrid with its empty
            // children and no row or column definitions.
            if (stockArray.titleList == null)
                return;

            this.SetTitleShow(stockArray.titleList);

            //每个单元如何布局的
            for (int i = 0; i < stockArray.dataList.Count; i++)
            {
                // Each row must have no more cells than titleList has entries, because column
                // widths are indexed by cell position.
                List<TextBlock> listData = new List<TextBlock>();
                for (int j = 0; j < stockArray.dataList[i].data.Count; j++)
                {
                    TextBlock tb = new TextBlock();
                    // Cell 0, the code, uses a smaller font than the name and data cells.
                    if (j == 0)
                    {
                        tb.FontSize = 18;
                    }
                    else if (j == 1)
                    {
                        tb.FontSize = 26;
                    }
                    else
                    {
                        tb.FontSize = 26;
                    }
                    tb.Text = stockArray.dataList[i].data[j];
                    tb.HorizontalAlignment = HorizontalAlignment.Right;
                    tb.Height = m_LineHeight;
                    tb.MaxWidth = m_MaxWidth;
                    // color runs parallel to data, and each entry must be an integer string, or
                    // int.Parse throws.
                    int colorId = int.Parse(stockArray.dataList[i].color[j]);
                    Color bgColor = Util.GetColorByID(colorId);
                    tb.Foreground = new SolidColorBrush(bgColor);
                    listData.Add(tb);
                }
                this.m_StockListContent.Add(listData);
            }

            // Each column starts at its title's measured width plus 30. Data cells then widen it,
            // with a floor of 100 for any column that has data. For example, an 80-wide title with
            // 50-wide cells gives 110. A column whose cells measure at most 40 is raised from its
            // title width to 100.
            m_ColWidth = new double[stockArray.titleList.Length];
            for (int i = 0; i < m_ColWidth.Length; i++)
            {
                m_ColWidth[i] = 0;
            }

            for (int i = 0; i < m_ListTitle.Count; i++)
            {
                if (m_ListTitle[i].ActualWidth >= m_ColWidth[i])
                    m_ColWidth[i] = m_ListTitle[i].ActualWidth + m_Width;
            }

            for (int i = 0; i < m_StockListContent.Count; i++)
            {
                for (int j = 0; j < m_StockListContent[i].Count; j++)
                {
                    if (m_StockListContent[i][j].ActualWidth >= m_ColWidth[j])
                    {
                        m_ColWidth[j] = m_StockListContent[i][j].ActualWidth + m_Width;
                        if (m_ColWidth[j] < 100)
                            m_ColWidth[j] = 100;
                    }
                    else if (m_ColWidth[j] < 100)
                    {
                        m_ColWidth[j] = 100;
                    }
                }
            }

            // Tables with fewer than five titles get at least 140 per column, so a few columns
            // spread across more of the screen.
            if (m_ListTitle.Count < 5)
            {
                for (var i = 0; i < m_ColWidth.Length; i++)
                {
                    if (m_ColWidth[i] < 140)
                        m_ColWidth[i] = 140;
                }
            }

            // SetLayout must run before AddCtrl_StockList, and both need the widths computed
            // above.
            this.SetLayout();
            this.AddCtrl_StockList();
        }
        /// <summary>
        /// 设置title名称，方便子类覆盖title名称
        /// </summary>
        /// <param name="titleList"></param>
        protected virtual void SetTitleShow(string[] titleList)
        {
            // One white, right-aligned TextBlock per title, in titleList order, so DrawTitle can
            // index the titles the same way as the columns.
            for (int i = 0; i < titleList.Length; i++)
            {
                TextBlock tb = new TextBlock();
                tb.FontSize = this.m_FontSize;
                tb.Foreground = new SolidColorBrush(Colors.White);
                tb.Text = titleList[i];
                tb.Height = m_LineHeight;
                tb.HorizontalAlignment = HorizontalAlignment.Right;
                tb.MaxWidth = m_MaxWidth;
                m_ListTitle.Add(tb);
            }
        }

        #endregion

        #region [布局设置]

        /// <summary>
        /// 创建布局
        /// </summary>
        public void SetLayout()
        {
            // The outer grid has a 40-high title row above a 540-high body, for 580 in all,
            // matching the overlay viewer's height.
            m_PristGrid.RowDefinitions.Clear();
            m_PristGrid.ColumnDefinitions.Clear();
            RowDefinition row = new RowDefinition();//标题行
            row.Height = new GridLength(m_LineHeight);
            this.m_PristGrid.RowDefinitions.Add(row);
            row = new RowDefinition();
            row.Height = new GridLength(540);//标题栏下来区域,540是初始设置的高度
            this.m_PristGrid.RowDefinitions.Add(row);
            ColumnDefinition col = new ColumnDefinition();
            // The left column takes the width of column 1, the name column. The right column takes
            // what is left of 456; for example, 140 for the name leaves 316 for the scrolling
            // panes. At least two titles are needed here.
            col.Width = new GridLength(m_ColWidth[1]);
            this.m_PristGrid.ColumnDefinitions.Add(col);
            col = new ColumnDefinition();
            col.Width = new GridLength(456 - m_ColWidth[1]);
            this.m_PristGrid.ColumnDefinitions.Add(col);
        }
        /// <summary>
        /// 设置title的样式，方便子类覆盖
        /// </summary>
        protected virtual void DrawTitle()
        {
            // Title 0 is never placed. Title 1 goes to the fixed cell, and titles 2 and up fill
            // the scrolling title grid.
            for (int i = 1; i < m_ListTitle.Count; i++)//第一个不要，不然会报错，第一个没什么用
            {
                if (i == 1)//第二个为固定title
                {
                    m_ListTitle[1].HorizontalAlignment = HorizontalAlignment.Left;
                    m_FixedGrid.Children.Add(m_ListTitle[1]);
                    continue;
                }

                // Each placed title adds one column of the same width to both the title grid and
                // the content grid, so headers and data stay aligned.
                m_TitleGrid.Children.Add(m_ListTitle[i]);
                ColumnDefinition col = new ColumnDefinition();
                col.Width = new GridLength(m_ColWidth[i]);
                m_TitleGrid.ColumnDefinitions.Add(col);
                Grid.SetRow(m_ListTitle[i], 0);
                // Title i goes to column i-2 because the first two titles are not in this grid;
                // data cell j goes to column j-2 below for the same reason.
                Grid.SetColumn(m_ListTitle[i], i - 2);
                ColumnDefinition col1 = new ColumnDefinition();
                col1.Width = new GridLength(m_ColWidth[i]);
                m_PristContentGrid.ColumnDefinitions.Add(col1);
            }


        }
        /// <summary>
        /// 添加布局
        /// </summary>
        public void AddCtrl_StockList()
        {
            // Title panes are one line high (40), while each data row below is two lines high
            // (80).
            this.m_FixedGrid.Height = m_LineHeight;
            this.m_TitleScroll.Height = m_LineHeight;
            this.m_ImageList = new List<Image>();

            DrawTitle();
            RowDefinition rowTmp;
            for (int i = 0; i < m_StockListContent.Count; i++)
            {
                rowTmp = new RowDefinition();
                rowTmp.Height = new GridLength(m_LineHeight * 2);
                m_PristContentGrid.RowDefinitions.Add(rowTmp);
                // Cell 0 is only shown under the name. Cells 1 and up are laid out by the inner
                // loop.
                string strTmp = m_StockListContent[i][0].Text;
                for (int j = 1; j < m_StockListContent[i].Count; j++)
                {
                    m_StockListContent[i][j].HorizontalAlignment = HorizontalAlignment.Right;
                    m_StockListContent[i][j].Width = m_ColWidth[j];

                    // The name cell adds one 80-high row to the first-column grid. A row whose
                    // code is "000000" shows only its name. Any other row stacks the yellow name
                    // above its code in a StackPanel.
                    if (j == 1)
                    {
                        RowDefinition row = new RowDefinition();
                        row.Height = new GridLength(m_LineHeight * 2);
                        m_FirstColumnGrid.RowDefinitions.Add(row);

                        //第一行，左边跟右边不一致
                        if (m_StockListContent[i][0] != null && "000000".Equals(m_StockListContent[i][0].Text))//沪深300比较特殊
                        {
                            m_StockListContent[i][1].HorizontalAlignment = HorizontalAlignment.Left;
                            m_StockListContent[i][1].Foreground = new SolidColorBrush(Colors.Yellow);
                            m_FirstColumnGrid.Children.Add(m_StockListContent[i][1]);
                            Grid.SetRow(m_StockListContent[i][1], i);
                        }
                        else
                        {
                            m_StockListContent[i][1].HorizontalAlignment = HorizontalAlignment.Left;
                            m_StockListContent[i][0].HorizontalAlignment = HorizontalAlignment.Left;
                            m_StockListContent[i][1].Foreground = new SolidColorBrush(Colors.Yellow);

                            // 加入stockpanal中  第一列设置为靠左，竖直排布
                            StackPanel stock = new StackPanel();
                            stock.Orientation = Orientation.Vertical;

                            stock.Children.Add(m_StockListContent[i][1]);
                            stock.Children.Add(m_StockListContent[i][0]);

                            m_FirstColumnGrid.Children.Add(stock);
                            Grid.SetRow(stock, i);
                        }
                    }
                    else
                    {
                        // Data cells are placed as new TextBlocks that copy text and colour from
                        // the stored cell, at font 26 and one line high, in content row i.
                        TextBlock tb = new TextBlock();
                        tb.Text = m_StockListContent[i][j].Text;
                        tb.Foreground = m_StockListContent[i][j].Foreground;
                        tb.FontSize = 26;
                        tb.HorizontalAlignment = HorizontalAlignment.Right;
                        tb.Height = m_LineHeight;
                        tb.MaxWidth = m_MaxWidth;
                        m_PristContentGrid.Children.Add(tb);
                        Grid.SetRow(tb, i);
                        Grid.SetColumn(tb, j - 2);

                    }
                }
            }

            this.m_TitleScroll.Content = m_TitleGrid;
            this.m_FirstColumnScroll.Content = m_FirstColumnGrid;
            this.m_PristContentScroll.Content = m_PristContentGrid;

            //设置关系
            Grid.SetRow(m_FixedGrid, 0);
            Grid.SetColumn(m_FixedGrid, 0);

            Grid.SetRow(m_TitleScroll, 0);
            Grid.SetColumn(m_TitleScroll, 1);

            Grid.SetRow(m_FirstColumnScroll, 1);
            Grid.SetColumn(m_FirstColumnScroll, 0);

            Grid.SetRow(m_PristContentScroll, 1);
            Grid.SetColumn(m_PristContentScroll, 1);

            // Total width of all columns, index 0 included, used as the overlay button width so
            // each button spans the full row.
            double rowWidth = 0.0;
            for (int i = 0; i < m_ColWidth.Length; i++)
            {
                rowWidth = rowWidth + m_ColWidth[i];
            }

            Grid gridTmp = new Grid();
            // The overlay's first row matches the 40-high title row. Subclasses may fill it
            // through AddTitleBtnClick; row buttons start at row 1.
            RowDefinition row4 = new RowDefinition();
            row4.Height = new GridLength(m_LineHeight);
            gridTmp.RowDefinitions.Add(row4);
            this.AddTitleBtnClick(gridTmp);
            for (int i = 0; i < m_StockListContent.Count; i++)
            {
                RowDefinition rowTmp2 = new RowDefinition();
                rowTmp2.Height = new GridLength(m_LineHeight * 2);
                gridTmp.RowDefinitions.Add(rowTmp2);

                // One transparent button per data row, 80 high. Its Tag holds the row index that
                // LineButton_Click reads back.
                Button btn = new Button();
                btn.Width = rowWidth;
                btn.Height = m_LineHeight * 2;
                btn.Tag = i;
                btn.AllowDrop = false;
                // Opacity 0 hides the button while it can still be tapped; the Border keeps it
                // sized to the row.
                btn.Opacity = 0;
                btn.Click += new RoutedEventHandler(LineButton_Click);
                btn.Style = Application.Current.Resources["ButtonStyle1"] as Style;
                Border bk = new Border();
                bk.Height = m_LineHeight * 2;
                bk.Width = btn.Width;
                bk.Child = btn;
                bk.Opacity = 1;
                gridTmp.Children.Add(bk);
                Grid.SetRow(bk, i + 1);
            }
            this.m_ScrollView.Content = gridTmp;
            // The overlay is sized to cover the whole 456 by 580 table and spans both rows and
            // both columns of m_PristGrid.
            this.m_ScrollView.Height = 540.0 + m_LineHeight;
            this.m_ScrollView.Width = 456;
            this.m_ScrollView.HorizontalAlignment = HorizontalAlignment.Center;
            this.m_ScrollView.VerticalAlignment = VerticalAlignment.Top;
            Grid.SetRow(m_ScrollView, 0);
            Grid.SetColumn(m_ScrollView, 0);
            Grid.SetColumnSpan(m_ScrollView, 2);
            Grid.SetRowSpan(m_ScrollView, 2);
        }

        /// <summary>
        /// 添加标题的点击回调方法，方便子类重写，添加回调方法
        /// </summary>
        /// <param name="pristGrid"></param>
        protected virtual void AddTitleBtnClick(Grid pristGrid)
        {

        }

        /// <summary>
        /// 点击进行跳转详细页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LineButton_Click(object sender, RoutedEventArgs e)
        {
            // sender is expected to be an overlay row button whose Tag is an int row index.
            Button btn = sender as Button;
            this.m_Index = (int)btn.Tag;

            // Rows are 80 high. Past a 10-pixel scroll, r_Index = (80 + offset) / 80 in integer
            // division. For example, an offset of 200 gives 280 / 80 = 3. A tapped row with a
            // lower index then goes to OnclickBtnToScrollTitle instead of navigating.
            if (m_ScrollView.VerticalOffset > 10)
            {
                int r_Height = (int)m_LineHeight * 2;
                int r_Index = ((int)r_Height + (int)m_ScrollView.VerticalOffset) / r_Height;
                if (r_Index > m_Index)
                {
                    this.OnclickBtnToScrollTitle();
                    return;
                }
            }
            Util.D(m_Index);

            // Navigation uses the text of cell 0 of the tapped row as the id query value for the
            // detail page.
            if (adFlag == 1)
            {
                PhoneApplicationFrame mframe = (Application.Current as App).RootFrame;
                String id = m_StockListContent[m_Index][0].Text;
                mframe.Navigate(new Uri("/Code/view/stock/StockDetailPage.xaml?id=" + id, UriKind.Relative));
            }
        }

        /// <summary>
        /// 点击进行上升动画
        /// </summary>
        protected virtual void OnclickBtnToScrollTitle()
        {

        }
        #endregion
    }
}
