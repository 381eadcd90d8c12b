/*
 * Shows one news or info article and lets the user move between articles. On load it reads id and
 * type, or an ad link, from the query string and asks NewsInfoServer for the article; the reply
 * comes back through SetInfoTextData, which writes it on the UI thread. Horizontal swipes longer
 * than 120 step through the shared Config.INDEX_INFO_LIST. Pulling up at the bottom shows a
 * prompt, and the next release loads the article's following page and appends it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.config;
using LORVILIA.Code.service.info;
using LORVILIA.Code.entity;
using System.IO.IsolatedStorage;
using Phone.Controls;
using LORVILIA.Code.util;

namespace LORVILIA.Code.view.info
{
    public partial class InfoTextPage : PhoneApplicationPage,PageInterface
    {
        private Menu menu = new Menu(true, true);
        String newsID;
        String newsType;

        String ad;

        NewsInfoServer newsInfoServer;
        Infomation m_info = null;

        public InfoTextPage()
        {
            InitializeComponent();
            Config.PAGEINDEX = this;
        }

        public void SetInfoTextData(Infomation info)
        {
            m_info = info;
            // m_info is replaced before this check, so even a reply with no title becomes the
            // current article for favorites and next-page loading.
            if (info != null && info.title !=null) {
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    this.PageTitle.Text = info.title;
                    this.DateTitle.Text = info.datetime;
                    // Text is appended, so a page loaded by LoadNextPage adds to what is shown.
                    // Switching articles clears the text first.
                    ContenttextBlock.Text += info.content;
                    this.ContenttextBlock.Foreground = new SolidColorBrush(Colors.White);
                    this.moreText.Visibility = Visibility.Collapsed;
                });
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
            AddCtrl();
            // Set on every Loaded, not only in the constructor, so coming back to this page makes
            // it current again for popups and the loading dim.
            Config.PAGEINDEX = this;
            if (this.NavigationContext.QueryString.ContainsKey("id"))
            {
                newsID = this.NavigationContext.QueryString["id"];
            }

            if (this.NavigationContext.QueryString.ContainsKey("type"))
            {
                newsType = this.NavigationContext.QueryString["type"];
            }
            
            if (this.NavigationContext.QueryString.ContainsKey("ad"))
            {
                ad = Util.URLToAd(this.NavigationContext.QueryString["ad"]);
            }

            // An id with a type wins over an ad link. pivotType 0 marks articles fetched by id and
            // type and 1 marks those fetched by link; MouseLeft and MouseRight use it to pick
            // which list fields to request.
            if (newsID != null && newsType != null)
            {
                pivotType = 0;
                newsInfoServer = new NewsInfoServer(newsID, newsType, new NewsInfoServer.BackFun(SetInfoTextData));
            }
            else if (ad!=null && !ad.Equals(""))
            {
                pivotType = 1;
                newsInfoServer = new NewsInfoServer(ad, new NewsInfoServer.BackFun(SetInfoTextData));
            }
            if (pivotType == 0)
            {
                // Loaded can run again on the same instance, and the button count check limits how
                // often the favorite button is added.
                if (menu.m_applicationBar.Buttons.Count < 3)
                {
                    menu.AddMenuButton(new MenuBarIconButton("collection.png", "收藏"), ConnetBtn_Click);
                }
            }
            menu.ShowMenu();
            this.ApplicationBar = menu.m_applicationBar;
        }

        public void ConnetBtn_Click(object sender, EventArgs e)
        {
            String ms = "";
            if (MyInfoOp.AddFavorites(m_info))
             {
                 ms = "收藏成功！";
             }
            else
            {
                ms = "文件已存在，请确认！";
            }
            MessageBox.Show(ms, "提示", MessageBoxButton.OK);
        }


        ScrollViewer scrollViewer;
        StackPanel MyTextPanel;
        ScrollableTextBlock ContenttextBlock;
        TextBlock moreText;
        private void AddCtrl()
        {
            // Each call builds a new scroll viewer, text block and prompt and replaces the content
            // panel's children. The text and scroll position start fresh, and the fields point to
            // the new controls.
            scrollViewer = new ScrollViewer();
            MyTextPanel = new StackPanel();
            ContenttextBlock = new ScrollableTextBlock();
            moreText = new TextBlock();


            scrollViewer.Margin = new Thickness(0);
            scrollViewer.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            MyTextPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
            ContenttextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            ContenttextBlock.Margin = new Thickness(0);
            ContenttextBlock.FontSize = 26;
            ContenttextBlock.Foreground = new SolidColorBrush(Colors.White);

            moreText.Text = "往上拉加载更多资讯...";
            moreText.FontSize = 34;
            moreText.Opacity = 0.8;
            moreText.Foreground = new SolidColorBrush(Colors.Yellow);
            moreText.Visibility = System.Windows.Visibility.Collapsed;
            moreText.TextAlignment = System.Windows.TextAlignment.Center;


            MyTextPanel.Children.Add(ContenttextBlock);
            MyTextPanel.Children.Add(moreText);

            
            scrollViewer.Content = MyTextPanel;
            ContentPanel.Children.Clear();
            ContentPanel.Children.Add(scrollViewer);
        }

        private void MouseLeft()
        {
            if (Config.INDEX_INFO_LIST == null)
            {
                return;
            }
            
            // Moves to the next list entry only when one exists; at the last entry nothing
            // happens.
            if (Config.INDEX_INFO_SELECTED < Config.INDEX_INFO_LIST.Count - 1)
            {
                AddCtrl();
                Config.INDEX_INFO_SELECTED++;
                ContenttextBlock.Text = "";
                // Link-opened articles are fetched by url and the others by id and type, matching
                // how the page was first opened.
                if (pivotType == 1)
                {
                    newsInfoServer = new NewsInfoServer(Config.INDEX_INFO_LIST[Config.INDEX_INFO_SELECTED].url, new NewsInfoServer.BackFun(SetInfoTextData));
                }
                else
                {
                    newsInfoServer = new NewsInfoServer(Config.INDEX_INFO_LIST[Config.INDEX_INFO_SELECTED].id, Config.INDEX_INFO_LIST[Config.INDEX_INFO_SELECTED].type, new NewsInfoServer.BackFun(SetInfoTextData));
                }
               
            }
        }
        #region 鼠标移动事假
        private void MouseRight()
        {
            if (Config.INDEX_INFO_LIST == null)
            {
                return;
            }
           
            if (Config.INDEX_INFO_SELECTED > 0)
            {
                AddCtrl();
                Config.INDEX_INFO_SELECTED--;
                ContenttextBlock.Text = "";
                if (pivotType == 1)
                {
                    newsInfoServer = new NewsInfoServer(Config.INDEX_INFO_LIST[Config.INDEX_INFO_SELECTED].url, new NewsInfoServer.BackFun(SetInfoTextData));
                }
                else
                {
                    newsInfoServer = new NewsInfoServer(Config.INDEX_INFO_LIST[Config.INDEX_INFO_SELECTED].id, Config.INDEX_INFO_LIST[Config.INDEX_INFO_SELECTED].type, new NewsInfoServer.BackFun(SetInfoTextData));
                }
                
            }
        }


        private void LoadNextPage()
        {
            // nextFlag 1 means the current article has a further page at nextAd; SetInfoTextData
            // appends the reply.
            if (m_info!=null && m_info.nextFlag ==1)
            {
                newsInfoServer = new NewsInfoServer(m_info.nextAd, new NewsInfoServer.BackFun(SetInfoTextData));
            }
        }

        private void LoadPrePage()
        {
            if (m_info != null && m_info.preFlag == 1)
            {
                newsInfoServer = new NewsInfoServer(m_info.preAd, new NewsInfoServer.BackFun(SetInfoTextData));
            }
        }
        #endregion

        /// <summary>
        /// Vertical pull tracking: validStartOffset is the Y where tracking began at the top or
        /// bottom edge, and downOffset is the current Y minus it, which is negative when the finger
        /// moved up.
        /// </summary>
        private double downOffset = 0;
        private double validStartOffset = 0;
        private bool mplStarted = false;//是否鼠标按下
        private double lButtonDownValue = 0;
        private double lButtonUpValue = 0;

        private int pivotType = 0;

        #region 触屏左右滑
        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            // The X where the touch began, which OnManipulationCompleted compares with the release
            // X.
            lButtonDownValue = e.ManipulationOrigin.X;
            base.OnManipulationStarted(e);

            this.mplStarted = true;
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            lButtonUpValue = e.ManipulationOrigin.X;

            // A release at the bottom with the prompt visible loads the next page, and this takes
            // priority over any horizontal swipe.
            if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && moreText.Visibility == System.Windows.Visibility.Visible)
            {
                LoadNextPage();
            }
            else if (lButtonUpValue - lButtonDownValue > 120)
            {
                // Example: a touch at X 150 released at 300 gives +150, a swipe to the previous
                // article; from 300 to 150 gives -150 and opens the next one.
                MouseRight();
            }
            else if (lButtonUpValue - lButtonDownValue < -120)
            {
                MouseLeft();
            }
            base.OnManipulationCompleted(e);
        }
        #endregion
        #region 触屏上下滑动
        protected override void OnMouseMove(MouseEventArgs e)
        {
            //向下滑动
            if (scrollViewer.VerticalOffset == 0)
            {
                // The first move after a touch starts records the baseline, and clearing the flag
                // makes later moves measure from it.
                if (this.mplStarted)
                {
                    this.mplStarted = false;
                    this.validStartOffset = e.GetPosition(null).Y;
                }
                this.downOffset = e.GetPosition(null).Y - this.validStartOffset;
                
            }
            //下滑到底
            if (this.downOffset < -20 && scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && m_info != null && m_info.nextFlag == 1)
            {
                // Example: a baseline Y of 600 and a current Y of 570 give a downOffset of -30,
                // past the -20 threshold, so the prompt shows when a next page exists.
                moreText.Visibility = System.Windows.Visibility.Visible;
            }

            // At the bottom edge the baseline is taken the same way. When the content is shorter
            // than the viewer, both edge checks hold, and the top block has already taken the
            // baseline.
            if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
            {
                if (this.mplStarted)
                {
                    this.mplStarted = false;
                    this.validStartOffset = e.GetPosition(null).Y;
                }
                
                this.downOffset = e.GetPosition(null).Y - this.validStartOffset;
            }

           


            base.OnMouseMove(e);
        }
        #endregion
    }
}
