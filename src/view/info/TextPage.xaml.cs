/*
 * Shows one text document together with the page menu. Loaded reads the query string: a non-empty
 * id selects the fixed F_Disclaimer text, Title sets the heading, and a non-empty Ad selects that
 * address, replacing any TextServer made for id. SetTextData then fills the title and the body on
 * the UI thread.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.service.info;
using LORVILIA.Code.view.Ctrl;
using LORVILIA.Code.entity;
using LORVILIA.Code.controls.menu;

namespace LORVILIA.Code.view.info
{
    public partial class TextPage : PhoneApplicationPage, PageInterface
    {
        Menu menu = new Menu(true, true);
        public TextServer textServer;
        public TextPage()
        {
            InitializeComponent();
            Config.PAGEINDEX = this;
        }
        /// <summary>
        /// Dims the page to half opacity and opens the shared Config.popup. ExitNetLink restores
        /// opacity 1 and closes the popup.
        /// </summary>
        void PageInterface.StartNetLink()
        {
            ((UIElement)Config.PAGEINDEX).Opacity = 0.5;
            Config.popup.IsOpen = true;
        }
        void PageInterface.ExitNetLink()
        {
            ((UIElement)Config.PAGEINDEX).Opacity = 1;
            Config.popup.IsOpen = false;
        }
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Set again on every load, so Config.PAGEINDEX points at this page when the user
            // returns to it, not at a page shown before.
            Config.PAGEINDEX = this;
            menu.ShowMenu();
            this.ApplicationBar = menu.m_applicationBar;
            string id="";
            if (NavigationContext.QueryString.ContainsKey("id"))
            {
                id = NavigationContext.QueryString["id"];
               
                    if (id != "")
                    {
                        textServer = new TextServer("F_Disclaimer", SetTextData);
                    }
            }

            String title = "";
            if (NavigationContext.QueryString.ContainsKey("Title"))
            {
                title = NavigationContext.QueryString["Title"];

                if (title != "")
                {
                    PageTitle.Text = title;
                }
            }
            if (NavigationContext.QueryString.ContainsKey("Ad"))
            {
                id = NavigationContext.QueryString["Ad"];
                if (id != "")
                {
                    textServer = new TextServer(id, SetTextData);
                }
            }
        }
        public void SetTextData(Infomation info)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                // The server's title replaces any Title from the query string once data arrives.
                PageTitle.Text = info.title;
                TextContent.Text =info.content;
            });
        }
    }
}
