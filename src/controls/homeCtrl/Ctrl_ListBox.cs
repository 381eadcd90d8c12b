/*
 * Fills a ListBox with one row per non-null news item, placed between two hidden yellow text
 * lines, and turns a tap on a row into either page navigation or an icon toggle. The index passed
 * to SetListBoxData picks the layout: 3 adds a toggleable icon to each row, and 1 appends a button
 * that opens the news centre. The same value is stored and later picks how List_SelectionChanged
 * handles a tap. SetListBoxData must run before any selection, because the handler reads
 * m_InfoListObj and editFlag. Positions in the list are shifted by one for upText, so list
 * position n + 1 maps to infoList[n].
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.entity;
using System.Windows.Controls;
using System.Windows;
using LORVILIA.Code.config;
using Microsoft.Phone.Controls;
using LORVILIA.Code.util;
using System.Windows.Resources;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LORVILIA.Code.controls.homeCtrl
{
    public class Ctrl_ListBox
    {
        public ListBox m_ListBox;
        public InfoListObj m_InfoListObj;

        // 用于存储资讯的第一级标题
        public List<Infomation> infoList;

        /// <summary>
        /// Copy of the index passed to SetListBoxData; in List_SelectionChanged it picks the
        /// navigation target or the icon toggle.
        /// </summary>
        private int editFlag;
        // 存储可编辑的ImageList
        public List<Image> m_Images;

        /// <summary>
        /// Holds the current icon path of each row's image, at the same positions as m_Images, so
        /// the handler can tell which icon is showing; both lists are filled only when the index is
        /// 3.
        /// </summary>
        public List<string> imagePath;

        public TextBlock upText;
        public TextBlock downText;

        public Ctrl_ListBox()
        {
            m_ListBox = new ListBox();
            m_ListBox.SelectionChanged += new SelectionChangedEventHandler(List_SelectionChanged);
        }

        // 用于添加页面不同的格式
        public void SetListBoxData(List<Infomation> infoList, int index)
        {
            InfoListObj infoListObj = new InfoListObj();
            infoListObj.infoList = infoList;
            // Only this overload updates the infoList field; the InfoListObj overload leaves it
            // unchanged.
            this.infoList = infoList;
            SetListBoxData(infoListObj, index);
        }

        // 用于添加页面不同的格式
        public void SetListBoxData(InfoListObj infoListObj, int index)
        {
            // Both lists are recreated on each call, so their positions match only the rows built
            // now.
            m_Images = new List<Image>();
            imagePath = new List<string>();
            m_InfoListObj = infoListObj;
            this.m_ListBox.Items.Clear();
            upText = new TextBlock();
            upText.Text = "加载更多资讯";
            upText.FontSize = 35;
            upText.Foreground = new SolidColorBrush(Colors.Yellow);
            upText.Visibility = Visibility.Collapsed; 
            // upText is added first and takes list position 0, which is why the selection handler
            // subtracts one.
            this.m_ListBox.Items.Add(upText);
            editFlag = index;
            foreach (Infomation info in infoListObj.infoList)
            {
                if (info != null)
                {
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    StackPanel sp1 = new StackPanel();
                    sp1.Orientation = Orientation.Vertical;
                    /*
                     * 如果是自选股就加载编辑图片
                     */
                    if (index == 3)
                    {
                        Image img = new Image();
                        String strimageAdd = @"/Image/delMyStock.png";
                        img.Source = new BitmapImage(new Uri(strimageAdd, UriKind.Relative));
                        img.Height = 40;
                        img.Stretch = Stretch.Fill;
                        sp.Children.Add(img);
                        // The path is stored at the same position as the image, so the toggle can
                        // compare against it later.
                        imagePath.Add(strimageAdd);
                        m_Images.Add(img);

                    }

                    TextBlock txtblock = new TextBlock();
                    txtblock.Text = info.title;
                    txtblock.FontSize = 30;
                    txtblock.Foreground = new SolidColorBrush(Colors.White);
                    txtblock.Margin = new Thickness(0, 0, 0, 0);
                    sp1.Children.Add(txtblock);
                    

                    txtblock = new TextBlock();
                    txtblock.Text = info.datetime;
                    txtblock.FontSize = 20;
                    Color c1 = Color.FromArgb(255, 147, 100, 00);
                    SolidColorBrush s1 = new SolidColorBrush(c1);
                    txtblock.Foreground = s1;
                    txtblock.Margin = new Thickness(0, 3, 0, 0);
                    sp1.Children.Add(txtblock);

                    sp.Children.Add(sp1);
                    sp.Margin = new Thickness(0, 0, 0, 10);
                    this.m_ListBox.Items.Add(sp);
                }
            }
            if (index == 1)
            {
                Button btn = new Button();
                btn.Height = 80;
                btn.Width = 300;
                btn.FontSize = 40;
                btn.Content = "更多资讯...";
                btn.Foreground = new SolidColorBrush(Colors.White);
                btn.BorderThickness = new Thickness(0, 0, 0, 0);
                // The button navigates through its own Click handler; for a list without null
                // entries it sits at position Count + 1, which the selection handler maps to Count
                // and ignores.
                btn.Click += new RoutedEventHandler(MoreContent_Click);
                this.m_ListBox.Items.Add(btn);
            }

            downText = new TextBlock();
            downText.Text = "加载更多资讯";
            downText.FontSize = 35;
            downText.Foreground = new SolidColorBrush(Colors.Yellow);
            downText.Visibility = Visibility.Collapsed;
            this.m_ListBox.Items.Add(downText);
            // The negative top margin pulls the list up by 10 pixels.
            m_ListBox.Margin = new Thickness(0, -10, 0, 0);
            
        }

        private void MoreContent_Click(object sender, RoutedEventArgs e)
        {

            Util.D("更多资讯");

            string uri = "/Code/view/info/InfoCentrePage.xaml";
            PhoneApplicationFrame rootFrame = (Application.Current as App).RootFrame;
            rootFrame.Navigate(new System.Uri(uri, UriKind.Relative));

        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.m_ListBox.SelectedItem != null)
            {
                int i = this.m_ListBox.SelectedIndex;
                // Undo the upText offset: with three items, tapping the second row gives
                // SelectedIndex 2, so i = 1.
                i = i - 1;

                // Position 0 (upText) gives -1, and the entry right after the rows gives Count;
                // neither has an item, so nothing happens.
                if (i == m_InfoListObj.infoList.Count || i == -1)
                {
                    return;
                }

                // Stored globally before navigating, so other pages can read which item was
                // picked.
                Config.INDEX_INFO_SELECTED = i;


                if (i > -1 && editFlag != 3)
                {
                    String uri = "";

                    // Each flag builds the target from a different field: 6 passes the url through
                    // Util.AdToURL, 4 escapes the title as a query value, 2 uses the item's url as
                    // given, and any other flag sends id and type.
                    if (editFlag == 6)
                    {
                        uri = "/Code/view/info/InfoTextPage.xaml?ad=" + Util.AdToURL(m_InfoListObj.infoList[i].url);
                    }// 要求寻求更多，进入新页面，带书名

                    else if (editFlag == 4)
                    {
                        uri = "/Code/view/info/InfoListPage.xaml?key=" + Uri.EscapeDataString(m_InfoListObj.infoList[i].title);

                    }//直接请求，根据链接跳转，直接跳转
                    else if (editFlag == 2)
                    {

                        uri = m_InfoListObj.infoList[i].url;
                    }
                    else
                    {

                        uri = "/Code/view/info/InfoTextPage.xaml?" + "id=" + m_InfoListObj.infoList[i].id + "&type=" + m_InfoListObj.infoList[i].type;

                    }
                    // Under flag 2, a null or empty url leaves nothing to open, so navigation is
                    // skipped instead of building a Uri from it.
                    if (uri != null && !uri.Equals(""))
                    {
                        PhoneApplicationFrame rootFrame = (Application.Current as App).RootFrame;
                        rootFrame.Navigate(new System.Uri(uri, UriKind.Relative));
                    }
 

                }
                else
                {
                    // Flag 3: each tap swaps the row's icon between the two images, and imagePath
                    // is updated so the next tap picks the other one.
                    if (imagePath[i].Equals(@"/Image/delMyStock.png"))
                    {
                        m_Images[i].Source = new BitmapImage(new Uri("/Image/delinfo.png", UriKind.Relative));
                        imagePath[i] = @"/Image/delinfo.png";
                    }
                    else
                    {
                        m_Images[i].Source = new BitmapImage(new Uri("/Image/delMyStock.png", UriKind.Relative));
                        imagePath[i] = @"/Image/delMyStock.png";
                    }
                    // Clearing the selection lets the same row be tapped again; the
                    // SelectionChanged this raises has a null SelectedItem and returns at once.
                    this.m_ListBox.SelectedIndex = -1;
                }
            }
        }
        /**
         * 清除选择项
         */
        public void ClearSelected()
        {
            // Resetting to -1 raises SelectionChanged with no selected item, which the handler
            // ignores; afterwards a tap on the same row raises a new selection.
            if (this.m_ListBox.SelectedItem != null)
            {
                this.m_ListBox.SelectedIndex = -1;

            }
        }

    }
}
