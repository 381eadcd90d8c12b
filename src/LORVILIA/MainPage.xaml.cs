/*
 * Startup page that checks the network, then runs a worker thread that moves a progress value from
 * 0 to 100 through stages: token fetch, version check, stock list and news columns. The worker
 * writes errorCode and sends each value to the UI thread through progressDelegate with
 * Dispatcher.BeginInvoke. When SetProgress receives 100, it either navigates to HomePage or shows
 * the dialog that matches errorCode. Each stage after the first waits for a Config flag before it
 * runs, so the stages always run in the same order. Both error dialogs and the back key close the
 * app through App.Quit when OK is chosen.
 */
using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using LORVILIA.Code.config;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.service.info;
using LORVILIA.Code.util;
using LORVILIA.Code.view;
using LORVILIA.Code.service;

namespace LORVILIA
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// 定义委托
        /// </summary>
        /// <param name="i"></param>
        private delegate void ProgressDelegate(Int32 i);

        /// <summary>
        /// Points at SetProgress; the worker thread passes it to Dispatcher.BeginInvoke so progress
        /// updates and dialogs run on the UI thread.
        /// </summary>
        private ProgressDelegate progressDelegate;

        protected Boolean stop = false;  //是否结束循环
        protected Boolean isContinue = true;  //是否继续处理

        private TokenOp tokenOp;

        /// <summary>
        /// Created by AutoUpdate on the worker thread. SetProgress reads its isNewVersion only when
        /// the run ends with errorCode 0, which requires the token stage to have passed and
        /// AutoUpdate to have run.
        /// </summary>
        private CheckVersion checkVersion;

        private MyStockListServer myStockListServer;

        private NewsColumnServer newsColumnServer;

        /// <summary>
        /// Set by ThreadProc before it posts the final 100: 0 success, 1 no network, 2 no token, 3
        /// version check not done, 4 stock list not done, 5 news columns not done.
        /// </summary>
        private int errorCode = 0;

        #region 初始化主界面

        public MainPage()
        {
            InitializeComponent();

            //加载配置文件
            UserConfig.LoadConfig();

            //取手机信息
            MobileConfig.GetMobileInfo();

            //检查网络情况
            if (NetManager.GetNetInfo() == false)
            {
                AlertNetError();
            }
            else
            {
                // Assigned before the thread starts, because ThreadProc dispatches through it from
                // its first pass.
                progressDelegate = SetProgress;

                Thread thread = new Thread(new ThreadStart(ThreadProc));
                thread.Start();

                Config.popup.Child = new PopupProgressBar();
            }
        }

        /// <summary>
        /// 更新显示进度 
        /// </summary>
        /// <param name="i"></param>
        private void SetProgress(Int32 i)
        {
            progressRun.Value = i;
            if (i == 100)
            {
                //加载完成,跳转界面
                if (this.errorCode == 0)
                {
                    this.progressRun.Visibility = Visibility.Collapsed;

                    //有版本升级，提示
                    if (checkVersion.isNewVersion == true)
                    {
                        MessageBoxResult result = MessageBox.Show("检测到新的版本，是否到应用服务器升级版本？", "提示", MessageBoxButton.OKCancel);
                        if (result == MessageBoxResult.OK)
                        {
                            //跳转到WP7应用服务器
                            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                            marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                            marketplaceDetailTask.ContentIdentifier = "{00000000-0000-0000-0000-000000000000}";
                            marketplaceDetailTask.Show();


                        }
                    }

                    // Reached whether or not the upgrade was accepted, since the dialog above
                    // blocks until it is closed and the Marketplace page is only opened on OK.
                    NavigationService.Navigate(new Uri("/code/view/HomePage.xaml", UriKind.Relative));

                }
                else if (this.errorCode == 1)
                {
                    AlertNetError();
                }
                else if (this.errorCode == 2)
                {
                    AlertServerError(2);
                }
                else 
                {
                    // errorCode values 3, 4 and 5 all land here and show the same flag, 3.
                    AlertServerError(3);
                }


              
            }
        }

        /// <summary>
        /// 启用线程加载 版本更新,自选股,行情数据,资讯
        /// </summary>
        private void ThreadProc()
        {
            // Each pass sleeps 500 ms. Within a stage's range, a pass whose condition holds jumps
            // i to the stage's end value and runs the stage. Otherwise i rises by step, so the
            // stage keeps retrying until i reaches its end value. Example: with no network, i goes
            // 0, 1, ..., 10 over about five seconds, then errorCode becomes 1 and the loop stops.
            Int32 i = 0;
            Int32 step = 1;
            Boolean isSuccess = true;
            while (i < 100 && isSuccess != false)
            {

                if (i <= 10)
                {
                    if (NetManager.GetNetInfo())
                    {
                        isSuccess = true;
                        i = 10;

                        tokenOp = new TokenOp();
                        tokenOp.GetTokenInfo();
                    }
                    else
                    {
                        isSuccess = true;
                        if (i == 10)
                        {
                            this.errorCode = 1;
                            isSuccess = false;
                        }

                    }
                }
                else if (i > 10 && i <= 45)
                {
                    if (Config.HASTOKEN)
                    {
                        isSuccess = true;
                        i = 45;

                        AutoUpdate();
                    }
                    else
                    {
                        isSuccess = true;
                        if (i == 45)
                        {
                            this.errorCode = 2;

                            isSuccess = false;
                        }
                    }
                }
                else if (i > 45 && i <= 65)
                {
                    if (Config.CHECK_AUTOUPGRADE_OK)
                    {
                        isSuccess = true;
                        i = 65;

                        LoadMyStock();
                    }
                    else
                    {
                        isSuccess = true;
                        if (i == 65)
                        {
                            this.errorCode = 3;
                            isSuccess = false;
                        }
                    }
                }
                else if (i > 65 && i <= 85)
                {
                    if (Config.INITSELFSTOCK_OK)
                    {
                        isSuccess = true;
                        i = 85;

                        LoadNewsColumn();
                    }
                    else
                    {
                        isSuccess = true;
                        if (i == 85)
                        {
                            this.errorCode = 4;
                            isSuccess = false;
                        }

                    }
                }
                else if (i > 85)
                {
                    // The last stage only waits for its flag. Success sets i to 99, so the
                    // increment below posts exactly 100 and ends the loop. Without the flag, i
                    // climbs from 86 and the stage fails at 98.
                    if (Config.CHECK_NEWS_COLUMN_OK)
                    {
                        isSuccess = true;
                        i = 99;
                    }
                    else
                    {
                        isSuccess = true;
                        if (i == 98)
                        {
                            this.errorCode = 5;
                            isSuccess = false;
                        }
                         
                    }
                }


                // A failed stage leaves isSuccess false and skips this increment, so the while
                // condition ends the loop with i below 100.
                if (isSuccess)
                {
                    i = i + step;
                    this.Dispatcher.BeginInvoke(this.progressDelegate, i);
                }

                Thread.Sleep(500);

            }


            // Handles the failure exits: the UI still gets 100, so SetProgress shows the dialog
            // for errorCode. After a full success i is already 100 and was posted above.
            if (i < 100)
            {
                this.Dispatcher.BeginInvoke(this.progressDelegate, 100);
            }
        }



        #endregion

        #region 事件处理

        // 处理返回按钮      
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the page from navigating back; the app closes only when the user
            // confirms with OK.
            e.Cancel = true;
            MessageBoxResult result = MessageBox.Show("您将退出此程序？", "警告", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK) App.Quit();
            base.OnBackKeyPress(e);
        }

        
        #endregion

        #region 菜单处理


        protected void AlertNetError()
        {
            MessageBoxResult result = MessageBox.Show("无法查找网络，请确认！", "错误", MessageBoxButton.OK);
            if (result == MessageBoxResult.OK) App.Quit();
        }

        protected void AlertServerError(int flag)
        {
            // The message appends MobileConfig.NET_ERROR_CODE, and flag goes into the dialog
            // title, so the failing stage can be told apart.
            string errorCode = "网络连接有问题，请重试！ " + MobileConfig.NET_ERROR_CODE;

            MessageBoxResult result = MessageBox.Show(errorCode, "错误" + flag, MessageBoxButton.OK);
            if (result == MessageBoxResult.OK) App.Quit();
        }


        #endregion

        #region 此部分为进度条加载方法

        //版本升级
        private void AutoUpdate()
        {
            checkVersion = new CheckVersion();
            checkVersion.AutoUpdate();
        }


        private void LoadMyStock()
        {
            myStockListServer = new MyStockListServer();
        }



        private void LoadNewsColumn()
        {
            newsColumnServer = new NewsColumnServer();
            newsColumnServer.Run();
        }


        #endregion
    }
}
