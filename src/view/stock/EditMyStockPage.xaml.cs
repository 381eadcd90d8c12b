/*
 * Lets the user mark stocks from the shared Config.MYSTOCKARRAY list and delete them.
 * InitTitleBlock builds one EditMyStockClass (delete icon, name, code) per row, CountColWith sizes
 * the columns and SetDataPage lays out a heading grid above a ListBox. Tapping a row toggles its
 * mark and icon; the menu button gathers the marked codes into strNodeList, asks for confirmation
 * and sends them through MyStockOpServer with operation 2. When the reply code is "2",
 * OpStockReturn removes those codes and rebuilds the page on the UI thread. editStock,
 * stockArray.dataList and the ListBox items share one index order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Media;
using LORVILIA.Code.entity;
using LORVILIA.Code.util;

using LORVILIA.Code.config;

using LORVILIA.Code.view.ctrl;
using LORVILIA.Code.service.stock;
using System.Linq;
using LORVILIA.Code.controls.menu;


namespace LORVILIA.Code.view.stock
{
    public partial class EditMyStockPage : PhoneApplicationPage,PageInterface
    {

        public StockArray            stockArray;         //存放股票的数据

        public ListBox               listBox;       //存放股票编辑工具的列表

        /// <summary>
        /// Codes (data[0]) of the rows marked for deletion, filled by DelMyStock and read again by
        /// OpStockReturn when the server replies, so its contents must stay unchanged between
        /// sending and the reply.
        /// </summary>
        public List<String>             strNodeList = new List<String>();

        public TextBlock[]              titleTextblock;        //显示标题的文本

        public String[]                 strTitle = { "删除", "名称", "代码" };  //保存标题的内容

        /// <summary>
        /// Pixel widths for the delete, name and code columns, reset to 0 by InitTitleBlock and
        /// grown by CountColWith.
        /// </summary>
        public double[]                 colWidth;          //存放每一列的宽度

        public List<EditMyStockClass>   editStock;        //存储股票编辑工具

        public MyStockOpServer          myStockOpServer ;

        public EditMyStockPage()
        {
            InitializeComponent();
            // Config.PAGEINDEX is set both here and on Loaded; StartNetLink and ExitNetLink dim
            // and restore whichever page it holds.
            Config.PAGEINDEX = this;
            // One server instance handles every deletion request, and each reply comes back to
            // OpStockReturn.
            myStockOpServer = new MyStockOpServer(OpStockReturn);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            
            InitTitleBlock();

            ShowMenu();
        }
        
        //初始化标题  没有它会出现标题没有显示的问题
        public void InitTitleBlock()
        {
            //获取数据
            stockArray = Config.MYSTOCKARRAY;
            
            //取得每一本栏的宽度
            colWidth = new double[3];

            // Widths restart at 0 on every rebuild, so a row removed by a deletion no longer
            // widens its column.
            for (int i = 0; i < 3;i++ )
            {
                colWidth[i] = 0;
            }

            //申明ListBox
            listBox             = new ListBox();
            // A fresh ListBox is created on each rebuild and SetDataPage clears ContentPanel
            // first, so only the new list, with its single handler, is shown.
            listBox.SelectionChanged += List_SelectionChanged;

            editStock = new List<EditMyStockClass>();

            titleTextblock      = new TextBlock[3];

            //填充titleTextblock
            for (int i = 0; i < titleTextblock.Count(); i++)
            {
                titleTextblock[i]           = new TextBlock();               //初始化突偶一本框

                titleTextblock[i].Text      = strTitle[i];                   //对内容赋值

                titleTextblock[i].FontSize  = 26;                             //设置字体大小

                titleTextblock[i].HorizontalAlignment = HorizontalAlignment.Left;      //设置对齐方式
            }


            //填充内容
            for (int i = 0; i < stockArray.dataList.Count; i++)
            {
                EditMyStockClass    temp = new EditMyStockClass();      //初始化存储信息的类

                StackPanel          panel = new StackPanel();       //申请一个stackpanle

                panel.Orientation = System.Windows.Controls.Orientation.Horizontal;    //设置其布局放法

                
                temp.image            = new Image();

                String imageUrl = "/Image/delMyStock.png";

                temp.image.Source     = new BitmapImage(new Uri(imageUrl, UriKind.Relative));
                
                temp.image.Height     = 40;

                temp.image.Stretch    = System.Windows.Media.Stretch.Fill;

                temp.stockName        = new TextBlock();

                // Each row's data holds the code at index 0 and the name at index 1; a row with
                // fewer than two values makes these lookups throw ArgumentOutOfRangeException.
                temp.stockName.Text          = stockArray.dataList[i].data[1];

                temp.stockName.FontSize      = 30;
                
                temp.stockName.Margin        = new Thickness(20, 10, 0, 0);

                temp.stockName.Height        = 60;

                temp.stockName.Foreground    = new SolidColorBrush(Colors.Yellow);

                temp.stockName.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                temp.stockName.MaxWidth      = 240;

                temp.stockNode              = new TextBlock();

                temp.stockNode.Text         = stockArray.dataList[i].data[0];

                temp.stockNode.Height       = 60;

                temp.stockNode.Margin        = new Thickness(20, 10, 0, 0);

                temp.stockNode.FontSize     = 30;

                temp.stockNode.Foreground   = new SolidColorBrush(Colors.Red);

                temp.stockNode.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                temp.stockNode.MaxWidth     = 200;

                // Rows start unmarked; List_SelectionChanged toggles the flag, and DelMyStock
                // reads and clears it.
                temp.isDelFlag              = false;

                editStock.Add(temp);

            }

            //取得每一列占用的空间
            CountColWith();

            //调用此函数产生内容
            SetDataPage();


        }
        
        //计算每一列单元格的宽度，确保内容不会出现跨列的情况
        public void CountColWith()
        {
            //从标题判断最大宽度
            for (int i = 0; i < 3; i++)
            {
                // A title wider than the current width sets its column to that width plus 30
                // pixels of padding.
                if ( titleTextblock[i].ActualWidth > colWidth[i])
                {
                    colWidth[i] = titleTextblock[i].ActualWidth + 30;
                }
            }

            //从内容判断最大宽度
            for (int i = 0; i < editStock.Count; i++)
            {
                //如果显示株代码则第一列的宽度够了， 所以只判断2和3列
                for (int j = 1; j < 3; j++)
                {
                    // The name column grows to the widest name plus 20, capped at 240 to match the
                    // name block's MaxWidth; e.g. a 250-pixel name gives 270, cut to 240, while
                    // the code column has no cap.
                    if (editStock[i].stockName.ActualWidth > colWidth[1])
                    {
                        colWidth[1] = editStock[i].stockName.ActualWidth+20;
                        if (colWidth[1] > 240)
                        {
                            colWidth[1] = 240;
                        }
                        
                    }
                    if (editStock[i].stockNode.ActualWidth > colWidth[2])
                    {
                        colWidth[2] = editStock[i].stockNode.ActualWidth+20;
                    }
                }
            }
        }

        //设置页面的主体内容
        public void SetDataPage()
        {
            //先把上次填充的数据清除
            ContentPanel.Children.Clear();

            // Rows and columns are cleared too, since each rebuild adds them again and they would
            // otherwise pile up.
            ContentPanel.RowDefinitions.Clear();

            ContentPanel.ColumnDefinitions.Clear();

            //这个grid是标题的grid
            Grid tempGrid = new Grid();

            //申请其行定位
            RowDefinition tempRow = new RowDefinition();

            tempRow.Height = new GridLength(40, GridUnitType.Pixel);

            tempGrid.RowDefinitions.Add(tempRow);

            //申请其列定位
            ColumnDefinition tempColumn = new ColumnDefinition();

            // Heading columns take the widths computed by CountColWith, in delete, name, code
            // order.
            tempColumn.Width = new GridLength(colWidth[0], GridUnitType.Pixel);

            tempGrid.ColumnDefinitions.Add(tempColumn);

            tempColumn = new ColumnDefinition();

            tempColumn.Width = new GridLength(colWidth[1], GridUnitType.Pixel);

            tempGrid.ColumnDefinitions.Add(tempColumn);

            tempColumn = new ColumnDefinition();

            tempColumn.Width = new GridLength(colWidth[2], GridUnitType.Pixel);

            tempGrid.ColumnDefinitions.Add(tempColumn);

            



            //添加标题栏
            for (int i = 0; i < 3; i++)
            {
                titleTextblock[i].Width = colWidth[i];

                titleTextblock[i].Foreground = new SolidColorBrush(Colors.White);

                tempGrid.Children.Add(titleTextblock[i]);

                Grid.SetRow(titleTextblock[i], 0);

                Grid.SetColumn(titleTextblock[i], i);
            }

            //添加内容
            for (int i = 0; i < editStock.Count; i++)
            {
                //设置宽度
                editStock[i].stockName.Width = colWidth[1];

                editStock[i].stockNode.Width = colWidth[2];

                // The icon keeps a fixed 40 pixels while name and code use the computed column
                // widths, laid side by side in a 456-pixel bordered item.
                editStock[i].image.Width     = 40;


                StackPanel panel             = new StackPanel();    //增加一个StackPanel将Image和TextBlock结合在一起

                panel.Orientation = System.Windows.Controls.Orientation.Horizontal;

                panel.Children.Add(editStock[i].image);

                panel.Children.Add(editStock[i].stockName);

                panel.Children.Add(editStock[i].stockNode);

                //添加下边框
                Border border = new Border();

                border.Height = 60;

                border.BorderThickness = new Thickness(0, 0, 0, 2);

                border.BorderBrush = new SolidColorBrush(Colors.DarkGray);

                border.Width = 456;

                border.Child = panel;

                border.Opacity = 1;

                // Items are added in editStock order, which is what lets SelectedIndex index
                // editStock directly.
                listBox.Items.Add(border);

            }

            //添加行定义
            tempRow = new RowDefinition();

            tempRow.Height = new GridLength(40, GridUnitType.Pixel);

            ContentPanel.RowDefinitions.Add(tempRow);

            tempRow = new RowDefinition();

            // Final layout: a 40-pixel heading row above a 540-pixel list row, in one 456-pixel
            // column.
            tempRow.Height = new GridLength(540, GridUnitType.Pixel);

            ContentPanel.RowDefinitions.Add(tempRow);

            //添加列定义

            tempColumn = new ColumnDefinition();

            tempColumn.Width = new GridLength(456, GridUnitType.Pixel);

            ContentPanel.ColumnDefinitions.Add(tempColumn);

            ContentPanel.Children.Add(tempGrid);

            Grid.SetRow(tempGrid, 0);

            Grid.SetColumn(tempGrid, 0);

            ContentPanel.Children.Add(listBox);

            Grid.SetRow(listBox, 1);

            Grid.SetColumn(listBox, 0);
        }

        //对用户点击事件的处理
        void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox.SelectedItem != null)
            {

                int intIndex = listBox.SelectedIndex;
                Config.INDEX_INFO_SELECTED = intIndex;

                // Tapping toggles the mark: the first tap marks the row and shows delinfo.png, a
                // second tap unmarks it and restores delMyStock.png.
                if (editStock[intIndex].isDelFlag)
                {
                    editStock[intIndex].isDelFlag = false;

                    editStock[intIndex].image.Source = new BitmapImage(new Uri("/Image/delMyStock.png", UriKind.Relative));
                }
                else
                {
                    editStock[intIndex].isDelFlag = true;

                    editStock[intIndex].image.Source = new BitmapImage(new Uri("/Image/delinfo.png", UriKind.Relative));
                }
            }
            // Clearing the selection lets the same row be tapped again; this raises
            // SelectionChanged once more with a null SelectedItem, which the check above ignores.
            listBox.SelectedIndex = -1;
        }

        void PageInterface.StartNetLink()
        {
            // Sets the page held in Config.PAGEINDEX to half opacity and opens the shared popup;
            // ExitNetLink restores full opacity and closes it.
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }

        void PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1;
            Config.popup.IsOpen = false;
        }


        public void ShowMenu()
        {
            Menu menu = new Menu(true, true);

            MenuBarIconButton editStockBtn = new MenuBarIconButton("cancel.png", "自选股删除");
            // The single icon button runs EditStockBtn_Click, and the built application bar
            // replaces this page's ApplicationBar.
            menu.AddMenuButton(editStockBtn, EditStockBtn_Click);

            menu.ShowMenu();

            ApplicationBar = menu.m_applicationBar;
        }

        public void EditStockBtn_Click(Object sender,EventArgs e)
        {
            DelMyStock();
            // DelMyStock resets every mark it collects and its icon, so cancelling also clears the
            // marks.
            if (strNodeList.Count() > 0)
            {

                MessageBoxResult result = MessageBox.Show("是否删除选中自选股？", "警告", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    // On OK strNodeList stays filled until the reply arrives, since OpStockReturn
                    // removes exactly those codes.
                    DelMyStockOK();
                }
                else
                {
                    strNodeList.Clear();
                }

            }
            else
            {
                // Reached when no row is marked, including when the stock list is empty.
                MessageBox.Show("请选择您要删除的自选股");
            }
        }

        //删除股票
        private void DelMyStock()
        {
            //先清除列表中的数据
            strNodeList.Clear();

            //看自选股列表是否为空
            if (stockArray.dataList.Count <= 0)
                return;
            
            //看看是否有选择要删除的股票
            for (int i = 0; i < stockArray.dataList.Count; i++)
            {
                // editStock and stockArray.dataList share indices, so the code taken at i belongs
                // to the row the user marked.
                if (editStock[i].isDelFlag == true)
                {
                    String temp = stockArray.dataList[i].data[0];
                    
                    strNodeList.Add(temp);

                    editStock[i].isDelFlag = false;

                    editStock[i].image.Source = new BitmapImage(new Uri("/Image/delMyStock.png", UriKind.Relative));
                }
            }
            
            
        }

        public void DelMyStockOK()
        {

            String strNode = "";

            foreach (String item in strNodeList)
            {
                // Codes are joined with commas and the final comma removed, e.g. marks on codes
                // 111 and 222 send "111,222".
                strNode += item + ",";

            }

            if (!strNode.Equals(""))
            {
                strNode = strNode.Substring(0, strNode.Length - 1);
                myStockOpServer.Run(2, strNode);
            }
        }

        public void OpStockReturn(Message msg)
        {
            // Only a reply whose code is "2" is acted on; a null or other reply leaves the shared
            // list and the page as they were, and strNodeList keeps its codes until the next
            // DelMyStock clears it.
            if (msg != null && msg.code.Equals("2"))
            {
                foreach (String item in strNodeList)
                {
                    // Each code that was sent is removed through MyStockOp before the page is
                    // rebuilt.
                    MyStockOp.RemoveMyStock(item);
                }

                // The rebuild that recreates controls is dispatched to the UI thread;
                // InitTitleBlock re-reads Config.MYSTOCKARRAY and recreates every row and the
                // list.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.InitTitleBlock();
                });
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
