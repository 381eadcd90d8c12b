/*
 * Shows the user's saved favorites, subscriptions and columns in three pivot tabs. Each tab reads
 * a string list from UserConfig, parses it into Infomation items and shows them in its own
 * Ctrl_ListBox. Each tab keeps an edit flag that doubles as the display mode handed to
 * SetListBoxData. The tab's app-bar button switches that flag to 3 and back. On the second press,
 * DelInfo rebuilds the stored strings of items marked for deletion and passes them to MyInfoOp,
 * and then the tab reloads. Changing the pivot loads the subscription or column tab and replaces
 * the app bar with that tab's edit button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using LORVILIA.Code.entity;
using LORVILIA.Code.controls.homeCtrl;
using LORVILIA.Code.util;
using LORVILIA.Code.config;
using LORVILIA.Code.controls.menu;
using Microsoft.Phone.Shell;
namespace LORVILIA.Code.view.info
{
    public partial class MyFavoritePage : PhoneApplicationPage
    {
        /// <summary>
        /// Favorites mode: 0 when viewing and 3 while selecting items to delete. The value goes
        /// straight to SetListBoxData.
        /// </summary>
        private int fEditFlag = 0;
        /// <summary>
        /// Selected pivot tab; it stays 0 until the selection changes, so a fresh load shows only
        /// favorites.
        /// </summary>
        private int index;
        /// <summary>
        /// One list control per tab. DelInfo reads each control's imagePath and infoList to find
        /// marked items.
        /// </summary>
        Ctrl_ListBox fav_listBox = new Ctrl_ListBox();
        Ctrl_ListBox sub_listBox = new Ctrl_ListBox();
        Ctrl_ListBox col_listBox = new Ctrl_ListBox();

        //0 非编辑状态；1 编辑状态；2 ；3选中编辑状态
        private int sEditFlag = 4;
        /// <summary>
        /// Column mode: 2 when viewing and 3 while selecting. The subscription flag uses 4 and 3 in
        /// the same way.
        /// </summary>
        private int cEditFlag = 2;
        public MyFavoritePage()
        {
            InitializeComponent();
        }
        public void LoadMyFavorite()
        {
            MyFavorite.Children.Clear();

            // Uses the current favorites mode, so a reload during editing keeps the selection
            // markers.
            LoadMyFavoriteData(UserConfig.FAVORLIST, fEditFlag);
        }
        public void LoadMyFavoriteData(List<string> favoriteList, int index)
        {
            if (favoriteList != null)
            {
                List<Infomation> infoList = new List<Infomation>();
                for (int i = 0; i < favoriteList.Count; i++)
                {
                    if (favoriteList[i] != null && !favoriteList[i].Equals(""))
                    {
                        // Saved favourites are stored as title&datetime&id&type. Fewer than four
                        // parts throws; the last three are counted from the end, so a title
                        // containing an ampersand stays whole.
                        String[] tmp = favoriteList[i].Split('&');
                        int n = tmp.Length;
                        Infomation info = new Infomation();
                        // Example: "Q&A&t&7&1" splits into five parts, giving title "Q&A",
                        // datetime "t", id "7" and type "1".
                        info.title = String.Join("&", tmp, 0, n - 3);
                        info.datetime = tmp[n - 3];
                        info.id = tmp[n - 2];
                        info.type = tmp[n - 1];
                        infoList.Add(info);
                    }
                }
                // The shared list holds the favorites, even while another tab is showing.
                Config.INDEX_INFO_LIST = infoList;
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    fav_listBox.SetListBoxData(infoList, index);
                    // Cleared again inside the dispatcher call because the list is built later
                    // than the earlier clear in LoadMyFavorite.
                    MyFavorite.Children.Clear();
                    MyFavorite.Children.Add(fav_listBox.m_ListBox);
                });
            }
        }

        public void LoadMySubscribe(List<string> subScribeList, int index)
        {
            if (subScribeList == null) return;
            List<Infomation> infoList = new List<Infomation>();
            //加载订阅信息
            for (int i = 0; i < subScribeList.Count; i++)
            {
                if (subScribeList[i] != null && !subScribeList[i].Equals(""))
                {
                    Infomation info = new Infomation();
                    // A subscription entry is only a title, which is why DelInfo rebuilds it as
                    // the bare title.
                    info.title = subScribeList[i];
                    infoList.Add(info);
                }
            }
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                sub_listBox.SetListBoxData(infoList, index);
                SubscribeListPanel.Children.Clear();
                SubscribeListPanel.Children.Add(sub_listBox.m_ListBox);
            });
        }
        public void LoadMyColumn(List<string> columnList, int index)
        {
            if (columnList == null) return;
            List<Infomation> infoList = new List<Infomation>();
            //信息栏目
            for (int i = 0; i < columnList.Count; i++)
            {
                if (columnList[i] != null && !columnList[i].Equals(""))
                {
                    // Each entry must hold at least one '#'. Without one, t[1] throws; with more,
                    // parts after the second are ignored. For example, "A#u#x" gives title "A" and
                    // url "u".
                    String[] t = columnList[i].Split(new char[] { '#' });
                    Infomation info = new Infomation();
                    info.title = t[0];
                    info.url = t[1];
                    infoList.Add(info);
                }
            }
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                col_listBox.SetListBoxData(infoList, index);
                MyColumn.Children.Clear();
                MyColumn.Children.Add(col_listBox.m_ListBox);
            });
        }
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Favorites are not reloaded on tab 0 because page load already built them.
            index = ((Pivot)sender).SelectedIndex;
            if (index == 1)
            {
                LoadMySubscribe(UserConfig.SUBSCRIBELIST, sEditFlag);
            }
            else if (index == 2)
            {
                LoadMyColumn(UserConfig.COLUMNLIST, cEditFlag);
            }
            // The app bar is rebuilt on every tab change, so only the current tab's edit button is
            // shown.
            ShowMenu(index);
        }
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Config.PAGEINDEX = this;
            LoadMyFavorite();
            if (index == 1)
            {
                LoadMySubscribe(UserConfig.SUBSCRIBELIST, sEditFlag);
            }
            else if (index == 2)
            {
                LoadMyColumn(UserConfig.COLUMNLIST, cEditFlag);
            }
            fav_listBox.ClearSelected();
        }
        /// <summary>
        /// 添加菜单
        /// </summary>
        private void ShowMenu(int index)
        {
            // Any index other than 0 to 2 leaves the current app bar unchanged.
            Menu menu;
            switch (index)
            {
                case 0:
                    menu = new Menu(true, true);
                    menu.AddMenuButton(new MenuBarIconButton("favorites.png", "编辑收藏"), new Menu.Menu_Click(EditFBtn_Click));
                    menu.ShowMenu();
                    this.ApplicationBar = menu.m_applicationBar;
                    break;
                case 1:
                    menu = new Menu(true, true);
                    menu.AddMenuButton(new MenuBarIconButton("favorites.png", "编辑订阅"), new Menu.Menu_Click(EditSBtn_Click));
                    menu.ShowMenu();
                    this.ApplicationBar = menu.m_applicationBar;
                    break;
                case 2:
                    menu = new Menu(true, true);
                    menu.AddMenuButton(new MenuBarIconButton("favorites.png", "编辑栏目"), new Menu.Menu_Click(EditCBtn_Click));
                    menu.ShowMenu();
                    this.ApplicationBar = menu.m_applicationBar;
                    break;
            }
        }
        /// <summary>
        /// Collects the items whose image path is the delete marker and rebuilds each one in the
        /// same format it is stored in. Favorites use title&amp;datetime&amp;id&amp;type,
        /// subscriptions use the bare title and columns use title#url. The matching MyInfoOp call
        /// then receives that list of strings. It returns early when no image paths exist, and it
        /// reads imagePath[i] for each item in infoList, so imagePath needs at least as many
        /// entries.
        /// </summary>
        private void DelInfo(Ctrl_ListBox listbox, int index)
        {
            List<string> list = new List<string>();
            if (listbox.imagePath == null || listbox.imagePath.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < listbox.infoList.Count; i++)
            {
                if (listbox.imagePath[i].Equals("/Image/delinfo.png"))
                {
                    string info = "";
                    if (index == 0)
                    {
                        info = listbox.infoList[i].title + "&" + listbox.infoList[i].datetime + "&" + listbox.infoList[i].id + "&" + listbox.infoList[i].type;
                    }
                    else if (index == 1)
                    {
                        info = listbox.infoList[i].title;
                    }
                    else
                    {
                        info = listbox.infoList[i].title + "#" + listbox.infoList[i].url;
                    }
                    list.Add(info);
                }
            }
            switch (index)
            {
                case 0:
                    MyInfoOp.DelFavorites(list);
                    break;
                case 1:
                    MyInfoOp.DelSubscribe(list);
                    break;
                case 2:
                    MyInfoOp.DelAddColumn(list);
                    break;
            }
        }
        public void EditFBtn_Click(object sender, EventArgs e)
        {

            // The panel is cleared at once; the load below refills it through the dispatcher.
            MyFavorite.Children.Clear();
            //修改编辑标志
            if (fEditFlag == 0)
            {
                fEditFlag = 3;
                // First press: enter selection mode so items can be marked.
                LoadMyFavoriteData(UserConfig.FAVORLIST, fEditFlag);
            }
            //选中之后执行编辑
            else if (fEditFlag == 3)
            {
                // Second press: delete the marked items, return to view mode and reload from
                // UserConfig.FAVORLIST.
                DelInfo(fav_listBox, 0);
                fEditFlag = 0;
                LoadMyFavoriteData(UserConfig.FAVORLIST, fEditFlag);
            }

        }
        public void EditSBtn_Click(object sender, EventArgs e)
        {
            SubscribeListPanel.Children.Clear();
            //修改编辑标志
            if (sEditFlag == 4)
            {
                sEditFlag = 3;
                LoadMySubscribe(UserConfig.SUBSCRIBELIST, sEditFlag);
            }
            //选中之后执行编辑
            else if (sEditFlag == 3)
            {
                // The subscription tab returns to mode 4 after deleting, its own view value.
                DelInfo(sub_listBox, 1);
                sEditFlag = 4;
                LoadMySubscribe(UserConfig.SUBSCRIBELIST, sEditFlag);
            }

        }
        public void EditCBtn_Click(object sender, EventArgs e)
        {
            MyColumn.Children.Clear();
            //修改编辑标志
            if (cEditFlag == 2)
            {
                cEditFlag = 3;
                LoadMyColumn(UserConfig.COLUMNLIST, cEditFlag);
            }
            //选中之后执行编辑
            else if (cEditFlag == 3)
            {
                // The column tab returns to mode 2 after deleting.
                DelInfo(col_listBox, 2);
                cEditFlag = 2;
                LoadMyColumn(UserConfig.COLUMNLIST, cEditFlag);
            }
        }

        private void AddSubscribeBtn_Click(object sender, RoutedEventArgs e)
        {
            String str = SubscribeAddText.Text;
            // Only an exactly empty string is rejected; whitespace-only input is passed on to
            // AddSubscribe.
            if ("".Equals(str))
            {
                MessageBox.Show("输入不能为空", "提示", MessageBoxButton.OK);
                return;
            }
            String msg = "";
            // A false result is reported to the user as an already existing subscription.
            if (MyInfoOp.AddSubscribe(str))
            {
                // Reloads with the current mode, so adding an item during editing keeps the
                // selection markers.
                LoadMySubscribe(UserConfig.SUBSCRIBELIST, sEditFlag);
                SubscribeAddText.Text = "";
            }
            else
            {
                msg = "订阅信息已存在，请确认！";
                MessageBox.Show(msg, "提示", MessageBoxButton.OK);
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {

            // Selections are cleared so a returning visit does not start with an item already
            // selected.
            if (fav_listBox != null && fav_listBox.m_ListBox != null)
            {
                this.fav_listBox.m_ListBox.SelectedIndex = -1;
            }
            if (sub_listBox != null && sub_listBox.m_ListBox != null)
            {
                this.sub_listBox.m_ListBox.SelectedIndex = -1;
            }
            if (col_listBox != null && col_listBox.m_ListBox != null)
            {
                this.col_listBox.m_ListBox.SelectedIndex = -1;
            }
            // Items still marked when the page unloads are deleted, even if the edit button was
            // not pressed a second time.
            DelInfo(fav_listBox, 0);
            DelInfo(sub_listBox, 1);
            DelInfo(col_listBox, 2);
        }
    }
}
