/*
 * Builds a Windows Phone ApplicationBar that a page assigns to its own ApplicationBar property.
 * The constructors can add a fixed home button and a fixed search button, and each one navigates
 * the app's root frame. After that, callers can append more icon buttons and menu items, each with
 * its own click handler. ShowMenu enables the menu and makes the bar visible. CreateMenuPage
 * creates the bar once per instance, so every button added later lands on that same bar object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Net.NetworkInformation;

namespace LORVILIA.Code.controls.menu
{
    public class Menu
    {
        /// <summary>
        /// app 菜单栏
        /// </summary>
        public ApplicationBar m_applicationBar { get; set; }

        /// <summary>
        /// Both flags default to true, so the parameterless constructor adds both the home button
        /// and the search button.
        /// </summary>
        bool m_isHomeMenu = true;

        bool m_isSearchMenu = true;

        public delegate void Menu_Click(object sender, EventArgs e);
        /// <summary>
        /// 构造方法
        /// </summary>
        public Menu()
        {
            //应用程序工具栏
            CreateMenuPage();
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="isHomeMenu">是否添加首页按钮</param>
        /// <param name="isSearchMenu">是否添加搜索按钮</param>
        public Menu(bool isHomeMenu, bool isSearchMenu) 
        {
            // The flags must be set before CreateMenuPage runs, because that method reads them to
            // decide which fixed buttons to add.
            m_isHomeMenu = isHomeMenu;
            m_isSearchMenu = isSearchMenu;
            CreateMenuPage();
        }

        /// <summary>
        /// 添加菜单按钮
        /// </summary>
        /// <param name="menuButton">菜单模型对象</param>
        public void AddMenuButton(MenuBarIconButton menuButton,Menu_Click menuBtn_Click)
        {
            // The icon path is taken relative to the app's Image folder, so an iconButtonPicPath
            // of "refresh.png" becomes "/Image/refresh.png".
            ApplicationBarIconButton menuBtn = new ApplicationBarIconButton(new Uri("/Image/" + menuButton.iconButtonPicPath, UriKind.Relative));
            menuBtn.Text = menuButton.iconButtonTitle;
            // Menu_Click has the same signature as EventHandler, so the caller's handler can be
            // wrapped directly as the button's click handler.
            menuBtn.Click += new EventHandler(menuBtn_Click);
            // An ApplicationBar holds at most four icon buttons, so when both fixed buttons are
            // present only two more can be added here.
            m_applicationBar.Buttons.Add(menuBtn);
        }

        /// <summary>
        /// 添加菜单项
        /// </summary>
        /// <param name="menuItem">菜单模型对象</param>
        public void AddMenuItem(MenuBarMenuItem menuItem, Menu_Click menuItem_Click)
        {
            ApplicationBarMenuItem appBarMenuItem = new ApplicationBarMenuItem(menuItem.menuItemTitle);
            appBarMenuItem.Click += new EventHandler(menuItem_Click);
            m_applicationBar.MenuItems.Add(appBarMenuItem);
        }

        /// <summary>
        /// 显示菜单
        /// </summary>
        public void ShowMenu()
        {
            m_applicationBar.IsMenuEnabled = true;
            m_applicationBar.IsVisible = true;
        }

        /// <summary>
        /// 生成菜单页面
        /// </summary>
        private void CreateMenuPage()
        {
            //创建Color实例，指定A,R,G,B的值，这种实是的透明度为0，即全透明。
            Color applicationBarOpacity = new Color();
            applicationBarOpacity.A = (byte)0; applicationBarOpacity.B = (byte)0; applicationBarOpacity.G = (byte)0; applicationBarOpacity.R = (byte)0;

            //应用程序工具栏
            m_applicationBar = new ApplicationBar();
            m_applicationBar.BackgroundColor = Colors.Black;
            m_applicationBar.ForegroundColor = Colors.White;
            // An opacity of 1.0 makes the black bar fully opaque.
            m_applicationBar.Opacity = 1.0;

            if (m_isHomeMenu)
            {
                //添加应用程序菜单按钮
                ApplicationBarIconButton appBarPlusMenuBtn = new ApplicationBarIconButton(new Uri("/Image/home.png", UriKind.Relative));
                appBarPlusMenuBtn.Text = "主页";
                appBarPlusMenuBtn.Click += new EventHandler(appHome_Click);
                m_applicationBar.Buttons.Add(appBarPlusMenuBtn);
            }

            if (m_isSearchMenu)
            {
                //添加应用程序菜单按钮
                ApplicationBarIconButton appSearchBtn = new ApplicationBarIconButton(new Uri("/Image/search.png", UriKind.Relative));
                appSearchBtn.Text = "查找";
                appSearchBtn.Click += new EventHandler(appSearch_Click);
                m_applicationBar.Buttons.Add(appSearchBtn);
            }
        }

        //主页按钮事件//没有隐藏本菜单
        private void appHome_Click(object sender, EventArgs e)
        {
            // Navigation goes through the App's RootFrame rather than a page's NavigationService,
            // so the handler works on any page that shows this bar.
            PhoneApplicationFrame StartPage = (Application.Current as App).RootFrame;
            StartPage.Navigate(new Uri("/Code/view/HomePage.xaml", UriKind.Relative));
        }

        //查询事件//没有隐藏本菜单
        private void appSearch_Click(object sender, EventArgs e)
        {
            PhoneApplicationFrame StartPage = (Application.Current as App).RootFrame;
            StartPage.Navigate(new Uri("/Code/view/config/SearchPage.xaml", UriKind.Relative));
        }
    }
}
