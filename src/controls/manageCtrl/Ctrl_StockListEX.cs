/*
 * Extends the stock list so that value columns can be sorted by tapping their titles, with a green
 * or red flag image marking the current column and direction. DrawTitle lays out the titles with
 * one flag per column, and AddTitleBtnClick lays invisible buttons over them. Both the buttons and
 * the tap-point test in OnclickBtnToScrollTitle end in SortForBtn. SortForBtn updates the shared
 * lastClickColumn and sortFlag, redraws the flags and reports the column and direction through
 * m_backFun, which the owner must set with SetBackFun first. sortNameList must also be set before
 * the titles are drawn, because DrawTitle and ShowTitleSortFlag iterate over it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using LORVILIA.Code.entity;
using System.Windows.Media.Animation;
using LORVILIA.Code.util;
using System.Windows.Markup;

namespace LORVILIA.Code.controls.manageCtrl
{
    public class Ctrl_StockListEX : Ctrl_StockList
    {
        public delegate void BackFun(Message msg);
        /// <summary>
        /// Receives each sort request; it is invoked without a null check.
        /// </summary>
        public BackFun m_backFun;

        /// <summary>
        /// Column indices, counted as in m_ListTitle, that can be sorted; other columns get no flag
        /// cell and send no sort message.
        /// </summary>
        public int[] sortNameList;

        // 保存点击排序过的按钮
        private int lastClickColumn = 3;
        // true为升序，false为降序
        private bool sortFlag = true;

        /// <summary>
        /// One flag per title column from column 2 upward, stored at index column - 2.
        /// </summary>
        private List<Image> imageList;

        /// <summary>
        /// Last tap position, given through setClickPoint and read by the title hit test.
        /// </summary>
        private Point clickP = new Point();

        public Ctrl_StockListEX()
            : base()
        {
            
        }

        public void SetBackFun(BackFun backFun)
        {
            m_backFun = backFun;
        }

        public void SetStockListData(SortStockArray stockArray, string name)
        {
            if (name != null && stockArray.titleList != null && stockArray.titleList.Length > 1)
            {
                // The optional name replaces the second title, which is the one kept in the fixed
                // left column.
                stockArray.titleList[1] = name;
            }

            SetStockListData(stockArray);
            // Depends on imageList, which DrawTitle fills.
            ShowTitleSortFlag();
        }

        public void SetSortColumn(int[] sortNameList)
        {
            this.sortNameList = sortNameList;
        }

        protected override void DrawTitle()
        {
            imageList = new List<Image>(); 
            // 标题栏
            for (int i = 1; i < m_ListTitle.Count; i++)
            {
                // Column 0 is never drawn here; column 1 goes into the fixed grid rather than the
                // scrolling title grid.
                if (i == 1)
                {
                    m_ListTitle[1].HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.m_FixedGrid.Children.Add(m_ListTitle[1]);
                }
                else
                {
                    m_ListTitle[i].HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    // A sortable title gets a two-cell grid: the title in a cell 20 pixels
                    // narrower than the column, and the flag in a 20-pixel cell on its right.
                    Grid grid = new Grid();
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(m_LineHeight);
                    grid.RowDefinitions.Add(row);
                    ColumnDefinition col = new ColumnDefinition();
                    col.Width = new GridLength(m_ColWidth[i] - 20);
                    grid.ColumnDefinitions.Add(col);
                    col = new ColumnDefinition();
                    col.Width = new GridLength(20);
                    grid.ColumnDefinitions.Add(col);

                    Image flag = new Image();
                    flag.Source = new BitmapImage(new Uri("/Image/green.png", UriKind.Relative));
                    // The flag starts transparent; ShowTitleSortFlag makes only the active
                    // column's flag visible.
                    flag.Opacity = 0;
                    flag.Width = 20;
                    
                    int addFlag = 0;

                    foreach(int k in sortNameList)
                    {
                        if (k == i)
                        {
                            grid.Children.Add(m_ListTitle[i]);
                            Grid.SetRow(m_ListTitle[i], 0);
                            Grid.SetColumn(m_ListTitle[i], 0);
                            grid.Children.Add(flag);
                            Grid.SetRow(flag, 0);
                            Grid.SetColumn(flag, 1);
                            addFlag = 1;
                        }
                    }

                    if (addFlag == 0)
                    {
                        // A non-sortable title drops the cell layout and fills the whole grid, and
                        // its flag is never placed in the visual tree.
                        grid.RowDefinitions.Clear();
                        grid.ColumnDefinitions.Clear();
                        grid.Children.Add(m_ListTitle[i]);
                  
                    }
                    // A flag is added for every column, so imageList[i - 2] always belongs to
                    // column i.
                    imageList.Add(flag);
                   
                   
                    this.m_TitleGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(this.m_ColWidth[i]) });
                    this.m_TitleGrid.Children.Add(grid);
                    // Positions in the scrolling grid start at column 2, hence i - 2; the content
                    // grid gets the same width so cells line up under their titles.
                    Grid.SetColumn(grid, i - 2);

                    this.m_PristContentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(this.m_ColWidth[i]) });
                }
            }
        }

        protected override void AddTitleBtnClick(Grid pristGrid)
        {
            // 对应每列
            Grid nameGrid = new Grid();
            // One row at the title height, with a grid column for every title from column 1, so
            // the button positions match the drawn layout.
            RowDefinition nameGridRow = new RowDefinition();
            nameGridRow.Height = new GridLength(m_LineHeight);
            nameGrid.RowDefinitions.Add(nameGridRow);
            for (int i = 1; i < m_ListTitle.Count; i++)
            {
                ColumnDefinition nameGridCol = new ColumnDefinition();
                nameGridCol.Width = new GridLength(m_ColWidth[i]);
                nameGrid.ColumnDefinitions.Add(nameGridCol);
                if (i != 1)
                {
                    Button nameBtn = new Button();
                    nameBtn.Width = m_ColWidth[i];
                    nameBtn.Height = m_LineHeight;
                    nameBtn.Tag = i;
                    // The button is transparent but still takes taps, so the drawn title shows
                    // through it.
                    nameBtn.Opacity = 0;
                    nameBtn.Click += Ctrl_StockList_Click;
                    Style style = Application.Current.Resources["ButtonStyle1"] as Style;
                    nameBtn.Style = style;
                    nameGrid.Children.Add(nameBtn);
                    // Grid column 0 here is title column 1, which gets no button, so title column
                    // i sits at grid column i - 1.
                    Grid.SetColumn(nameBtn, i - 1);
                }
            }
            pristGrid.Children.Add(nameGrid);
            Grid.SetRow(nameGrid, 0);
        }

        // 显示标题排序的下三角和上三角
        private void ShowTitleSortFlag()
        {
            // Hide the flag of every sortable column, then show the one at lastClickColumn: green
            // while ascending, red while descending.
            if (lastClickColumn >= 0)
            {
                for (int i = 2; i < m_ListTitle.Count; i++)
                {
                    for (int j = 0; j < sortNameList.Length; j++)
                    {
                        if (i == sortNameList[j])
                        {
                            imageList[i - 2].Opacity = 0;
                            break;
                        }
                    }
                }

                if (sortFlag)
                {
                    imageList[lastClickColumn - 2].Opacity = 1;
                    imageList[lastClickColumn - 2].Source = new BitmapImage(new Uri("/Image/green.png", UriKind.Relative));
                }
                else
                {
                    imageList[lastClickColumn - 2].Opacity = 1;
                    imageList[lastClickColumn - 2].Source = new BitmapImage(new Uri("/Image/red.png", UriKind.Relative));
                }
            }
        }

        public void setClickPoint(double x, double y)
        {
            clickP.X = x;
            clickP.Y = y;
        }

        protected override void OnclickBtnToScrollTitle()
        {
            // Only taps inside the title strip, between 5 and 35 pixels from the top, are tested.
            if ((clickP.X > 0) && (clickP.Y > 0) && (clickP.Y > 5) && (clickP.Y < 35))
            {
                double x = clickP.X;
                int i = 0;
                double start = 0;
                for (i = 1; i < 4; i++)
                {
                    // Title zones are taken as 100 pixels apart and shifted by the horizontal
                    // scroll. With no scroll, x = 150 falls in 120–230 for i = 1 and sorts column
                    // 2. Neighbouring zones overlap by 10 pixels, and the lower column wins
                    // because the loop returns on the first match.
                    start = i * 100 - m_ScrollView.HorizontalOffset;
                    if ((x > (start + 20)) && (x < (start + 130)))
                    {
                        SortForBtn(i + 1);
                        return;
                    }
                }  
            }
        }

        // 标题按钮点击事件
        private void Ctrl_StockList_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag holds the title column index set in AddTitleBtnClick.
            int column = (int)btn.Tag;
            SortForBtn(column);
        }

        /// <summary>
        /// A repeated tap on the same column flips the direction, and a new column starts
        /// ascending. Taps on columns not in sortNameList leave sortFlag and send no message.
        /// </summary>
        private void SortForBtn(int i)
        {
            if (lastClickColumn == i)
            {
                sortFlag = !sortFlag;
            }
            else if (Array.IndexOf(sortNameList, i) >= 0)
            {
                sortFlag = true;
            }

            foreach (int k in sortNameList)
            {
                if (k == i)
                {
                    lastClickColumn = k;
                    ShowTitleSortFlag();
                    Message msg = new Message();
                    msg.code = System.Convert.ToString(k);
                    // parent carries the direction (0 ascending, 1 descending), and code carries
                    // the column index as text.
                    msg.parent = sortFlag ? 0 : 1;
                    m_backFun.Invoke(msg);
                    break;
                }
            }
        }
    }
}
