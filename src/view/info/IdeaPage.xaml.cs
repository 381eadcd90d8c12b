/*
 * Feedback page. OK sends the typed text to IdeaOkPage as the escaped YJ query value, and Cancel
 * navigates back. The page registers itself as Config.PAGEINDEX in its constructor and again on
 * Loaded. The StartNetLink and ExitNetLink members dim whichever page is registered there to 0.5
 * opacity and open Config.popup, then restore both. The menu bar is built once per page instance
 * and attached on each load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;

namespace LORVILIA.Code.view.info
{
    /// <summary>
    /// 意见反馈页面
    /// </summary>
    public partial class IdeaPage : PhoneApplicationPage,PageInterface
    {
        private Menu menu = new Menu(true, true);                       //Menu菜单

        public IdeaPage()
        {
            InitializeComponent();

            // Set in Loaded as well, so PAGEINDEX points back here whenever the page is shown
            // again after another page has taken it.
            Config.PAGEINDEX = this;
        }

        /// <summary>
        /// 启动网络通讯，页面Load，request请求发出，response接收返回之间
        /// </summary>
        void LORVILIA.Code.view.PageInterface.StartNetLink()
        {
            // Acts on the registered page, not on this instance, so the dimming follows whatever
            // page last set PAGEINDEX.
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }
        /// <summary>
        /// 结束网络通讯
        /// </summary>
        void LORVILIA.Code.view.PageInterface.ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1;
            Config.popup.IsOpen = false;
        }

        private void YiJianCancel_Click(object sender, RoutedEventArgs e)
        {
            //返回事件
            this.NavigationService.GoBack();
        }

        private void YiJianOK_Click(object sender, RoutedEventArgs e)
        {
            string idea = IdeaText.Text;
            // Only the exact empty string is refused; text made only of spaces is sent on.
            if(idea!="")
            {
                // The text is escaped, so characters such as & or # in it reach the next page as
                // they are.
                this.NavigationService.Navigate(new Uri("/Code/view/info/IdeaOkPage.xaml?YJ=" + Uri.EscapeDataString(idea), UriKind.Relative));
            }
            else
            {
                MessageBox.Show("请输入意见代码！");
            }
            
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            //Menu菜单
            menu.ShowMenu();
            // The bar is taken from the menu after ShowMenu has run.
            this.ApplicationBar = menu.m_applicationBar;
        }
    }
}
