/*
 * Settings page for entering a server address: a valid IP replaces both Config.SERVER1 and
 * Config.SERVER2, and Cancel navigates to the search page. The page registers itself in
 * Config.PAGEINDEX on construction and on every load, and attaches the application bar built by
 * Menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.util;

namespace LORVILIA.Code.view.config
{
    public partial class ServiceSetting : PhoneApplicationPage
    {

        public ServiceSetting()
        {
            InitializeComponent();
            Config.PAGEINDEX = this;
            Menu menu = new Menu(true, true);
            menu.ShowMenu();
            this.ApplicationBar = menu.m_applicationBar;
        }

        /// <summary>
        /// 服务器设置
        /// </summary>
        private void Commit_Click(object sender, RoutedEventArgs e)
        {
            // Only text accepted by Util.IsIp is stored, and the same value goes to both servers;
            // invalid text is cleared from the box.
            if (Util.IsIp(ServiceText.Text))
            {
                Config.SERVER1 = ServiceText.Text;
                Config.SERVER2 = ServiceText.Text;
                MessageBox.Show("服务器设置成功！", "提示", MessageBoxButton.OK);
            }
            else
            {
                MessageBox.Show("请输入正确的服务器地址！", "提示", MessageBoxButton.OK);
                ServiceText.Text = "";
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            PhoneApplicationFrame phoneAppFrame = (PhoneApplicationFrame)((App)Application.Current).RootFrame;
            phoneAppFrame.Navigate(new Uri("/Code/view/config/SearchPage.xaml", UriKind.Relative));
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The constructor runs once per instance, so this sets the shared Config.PAGEINDEX
            // back to this page each time it is loaded.
            Config.PAGEINDEX = this;
        }

    }
}
