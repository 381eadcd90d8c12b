/*
 * Phone page that lists operations fetched by OperateServer and kept in a static list. Because the
 * list is static, later instances of the page reuse the data without making another request.
 * ShowInfo rebuilds the list box from that list when the page loads, and again when the server
 * callback arrives through the dispatcher. An item without children becomes one title row; an item
 * with children becomes a row with a "more" icon, followed by one indented row per child. When the
 * user selects a row, its flat list-box index is mapped back to an item or child by fixed offsets,
 * and the page navigates to TextPage with that title and url. StartNetLink dims the page and opens
 * the shared popup, and ExitNetLink restores both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using LORVILIA.Code.controls.menu;
using Microsoft.Phone.Controls;
using LORVILIA.Code.service.info;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;

namespace LORVILIA.Code.view.info
{
    public partial class OperatePage : PhoneApplicationPage, PageInterface
    {
        /// <summary>
        /// The arguments (true, true) give the bar both the home button and the search button.
        /// </summary>
        private Menu menu = new Menu(true, true);

        public ListBox listBox = new ListBox();

        /// <summary>
        /// The list is static, so it is shared by every instance of this page and outlives any one
        /// of them. A later visit finds it filled and skips the request.
        /// </summary>
        private static List<Operate> operateList = new List<Operate>();

        private OperateServer operateServer;

        public OperatePage()
        {
            this.InitializeComponent();
            // PAGEINDEX is set here and again in Loaded, so StartNetLink and ExitNetLink dim and
            // restore whichever page is currently shown, including this page when it is reached
            // again by going back.
            Config.PAGEINDEX = this;
            if (operateList == null || operateList.Count == 0)
            {
                operateServer = new OperateServer(SetOperateData);
                // The request is made only while no data is cached. Its result reaches
                // SetOperateData.
                operateServer.Run();
            }
        }

        void PageInterface.StartNetLink()
        {
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }
        void PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1;
            Config.popup.IsOpen = false;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            menu.ShowMenu();
            // The bar is shown first and then attached, so the page takes the bar already visible
            // with its menu enabled.
            ApplicationBar = menu.m_applicationBar;
            // On the first load the list may still be empty, which leaves an empty list box until
            // the server callback fills it.
            ShowInfo();
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        public void SetOperateData(List<Operate> opList)
        {
            operateList = opList;
            // BeginInvoke runs ShowInfo on the UI thread whichever thread the server calls back
            // on, because ShowInfo changes UI elements.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                this.ShowInfo();
            });
           
        }

        private void ShowInfo()
        {
            // ContentPanel is cleared before listBox is added again. listBox is the same object
            // each time, and an element that still has a parent cannot be added a second time. The
            // items are cleared as well, so rows are not duplicated.
            ContentPanel.Children.Clear();
            listBox.Items.Clear();
            for (int i = 0; i < operateList.Count; i++)
            {
                if(!operateList[i].isChild)
                {
                    StackPanel stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;
                    TextBlock opName = new TextBlock();
                    opName.FontSize = 30;
                    opName.Width = 420;
                    opName.Margin = new Thickness(20,10,0,5);
                    opName.Foreground = new SolidColorBrush(Colors.White);
                    opName.Text = operateList[i].title;
                    Border borders = new Border();
                    borders.BorderBrush = new SolidColorBrush(Colors.Gray);
                    borders.BorderThickness = new Thickness(0, 1, 0, 1);
                    borders.Width = 480;
                    stackPanel.Children.Add(opName);
                    stackPanel.Children.Add(borders);
                    listBox.Items.Add(stackPanel);
                }
                else
                {
                    StackPanel stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Vertical;

                    StackPanel spGeg = new StackPanel();
                    spGeg.Orientation = Orientation.Horizontal;
                 
                    TextBlock opName = new TextBlock();
                    opName.FontSize = 30;
                    opName.Width = 420;
                    opName.Foreground = new SolidColorBrush(Colors.White);
                    opName.Margin = new Thickness(20, 10, 0, 5);
                    opName.Text = operateList[i].title;
                    Image imageData=new Image();
                    imageData.Source=new  System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Image/more.png", UriKind.Relative));
                    imageData.Height=30;
                    Border borders = new Border();
                    borders.BorderBrush = new SolidColorBrush(Colors.Gray);
                    borders.BorderThickness = new Thickness(0, 1, 0, 1);
                    borders.Width = 480;
                    
                    spGeg.Children.Add(imageData);
                    spGeg.Children.Add(opName);
                    stackPanel.Children.Add(spGeg);
                    stackPanel.Children.Add(borders);
                    listBox.Items.Add(stackPanel);

                    // Child rows are added right after their parent row, so their flat indices
                    // follow the parent's index. The selection handler depends on this order.
                    for (int j = 0; j < operateList[i].opChild.Count;j++ )
                    {
                        StackPanel spGeg2 = new StackPanel();
                        spGeg2.Orientation = Orientation.Horizontal;
                        TextBlock opName2 = new TextBlock();
                        opName2.FontSize = 30;
                        opName2.Foreground = new SolidColorBrush(Colors.White);
                        opName2.Width = 420;
                        opName2.Margin = new Thickness(60, 10, 0, 5);
                        opName2.Text = operateList[i].opChild[j].title;
                        Border borders2 = new Border();
                        borders2.BorderBrush = new SolidColorBrush(Colors.Gray);
                        borders2.BorderThickness = new Thickness(0, 1, 0, 1);
                        borders2.Width = 480;

                        spGeg2.Children.Add(opName2);
                        spGeg2.Children.Add(borders2);
                        listBox.Items.Add(spGeg2);
                    }
                }
            }
            ContentPanel.Children.Add(listBox);
            // The handler is removed before it is added, so it stays attached only once even
            // though ShowInfo runs more than once.
            listBox.SelectionChanged -= new SelectionChangedEventHandler(ListBox_SelectionChanged);
            listBox.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
        }

        void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox.SelectedItem != null)
            {
                int index = listBox.SelectedIndex;
                if (index > -1)
                {
                    string adResult = "";
                    string titleResult = "";
                    // The offsets assume a fixed layout. Items 0 to 6 are plain rows. Item 7 is a
                    // parent at index 7, and its five children sit at indices 8 to 12. Items 8 to
                    // 10 sit at indices 13 to 15. Item 11 is a parent at index 16, and its
                    // children sit at indices 17 to 20. For example, index 14 maps to
                    // operateList[9], and index 18 maps to operateList[11].opChild[1]. Selecting
                    // either parent row does nothing.
                    switch (index)
                    {
                        case 7:
                            break;
                        case 16:
                            break;
                        default:
                            if (index < 7)
                            {
                                adResult = operateList[index].url;
                                titleResult = operateList[index].title;
                            }
                            else if (index > 7 && index < 13)
                            {
                                adResult = operateList[7].opChild[index - 8].url;
                                titleResult = operateList[7].opChild[index - 8].title;
                            }
                            else if (index >= 13 && index < 16)
                            {
                                adResult = operateList[index - 5].url;
                                titleResult = operateList[index - 5].title;
                            }
                            else if (index > 16 && index <= 20)
                            {
                                adResult = operateList[11].opChild[index - 17].url;
                                titleResult = operateList[11].opChild[index - 17].title;
                            }
                            // Title and url are escaped, so an & or = in either reaches the text
                            // page as it is.
                            NavigationService.Navigate(new Uri("/Code/view/info/TextPage.xaml?" + "Title=" + Uri.EscapeDataString(titleResult) + "&" + "Ad=" + Uri.EscapeDataString(adResult), UriKind.Relative));
                            break;
                    }
                }
               
            }
        }
    }
}
