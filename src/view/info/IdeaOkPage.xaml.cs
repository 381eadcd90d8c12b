/*
 * Shows a text page, title and body, fetched through a TextServer when the page is opened with a
 * non-empty YJ query value. The reply arrives in SetTextData, and the confirm button either opens
 * the settings page or goes back depending on that reply.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.entity;
using LORVILIA.Code.service.info;
using LORVILIA.Code.util;

namespace LORVILIA.Code.view.info
{
    public partial class IdeaOkPage : PhoneApplicationPage,PageInterface
    {
        public TextServer textServer;
        /// <summary>
        /// Built with the page; its app bar is attached on Loaded.
        /// </summary>
        private Menu menu = new Menu(true, true);
        Infomation infomation;
        public IdeaOkPage()
        {
            InitializeComponent();
            Config.PAGEINDEX = this;
        }

        public void StartNetLink()
        {
            Config.PAGEINDEX.Opacity = 0.5;
            Config.popup.IsOpen = true;
        }

        public void ExitNetLink()
        {
            Config.PAGEINDEX.Opacity = 1;
            Config.popup.IsOpen = false;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            menu.ShowMenu();
            ApplicationBar= menu.m_applicationBar;
            String type = "";
            // Without a YJ value, or with an empty one, no request is made and the page keeps its
            // own title.
            if (this.NavigationContext.QueryString.ContainsKey("YJ"))
            {
                type = this.NavigationContext.QueryString["YJ"];
                if (type != "")
                {
                    PageTitle.Text = "意见反馈";
                    // The value is appended to the F_Feedback path as verifyCode; the reply goes
                    // to SetTextData.
                    textServer = new TextServer("F_Feedback?verifyCode=" + type, SetTextData);                   
                }
            }            
        }
        public void SetTextData(Infomation info)
        {
            // Stored before the dispatcher call so the button handler can read its url; title and
            // body are set on the UI thread.
            infomation = info;           
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                PageTitle.Text = info.title;
                TextContent.Text = info.content;
            });
        }

        private void YiJianOK_Click(object sender, RoutedEventArgs e)
        {
            // Only a reply whose url is the help form name opens the settings page with type=1;
            // otherwise, or before any reply, the page goes back.
            if (infomation != null && infomation.url == "Help_ListRetForm.xml")
            {
                NavigationService.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=1", UriKind.Relative));
            }
            else NavigationService.GoBack();
        }
    }
}
