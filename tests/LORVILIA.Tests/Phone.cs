using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using LORVILIA;
using LORVILIA.Code.config;
using LORVILIA.Code.util;
using Microsoft.Phone;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORVILIA.Tests
{
    /// <summary>
    /// One run of the app on the phone stand-in against a QuoteServer on a free port, started the
    /// way the phone host starts it. Messages are answered by Answer and recorded in Messages.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public readonly QuoteServer.Server Server;
        public App App;
        public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();
        public MessageBoxResult Answer = MessageBoxResult.OK;

        public Phone(bool start = true, string storage = null)
        {
            IsolatedStorageSettings.Root = storage ?? Path.Combine(Path.GetTempPath(), "lorvilia-tests-" + Guid.NewGuid().ToString("N"));
            IsolatedStorageSettings.Reload();
            Server = new QuoteServer.Server(FreePort()).Start();
            MessageBox.Answer = (text, caption, button) => { lock (Messages) Messages.Add(text); return Answer; };
            if (start) Start();
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A fresh start of the app (its statics as a new process has them).</summary>
        public void Start(bool network = true)
        {
            EndPages();
            Deployment.Current.Dispatcher.Clear();
            Popup.CloseAll();
            Config.HASTOKEN = false;
            Config.CHECK_AUTOUPGRADE_OK = false;
            Config.INITSELFSTOCK_OK = false;
            Config.CHECK_NEWS_COLUMN_OK = false;
            Config.MYSTOCKLIST = new System.Collections.Generic.List<string>();
            Config.TOP_BROWSE_STOCK_LIST = new System.Collections.Generic.List<string>();
            Config.MYSTOCKARRAY = null;
            Config.PAGEINDEX = null;
            Config.SERVER1 = Config.SERVER2 = Config.TOKEN = "";
            typeof(LORVILIA.Code.view.info.InfoCentrePage).GetField("columnNewsList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            UserConfig.FAVORLIST = new System.Collections.Generic.List<string>();
            UserConfig.SUBSCRIBELIST = new System.Collections.Generic.List<string>();
            UserConfig.COLUMNLIST = new System.Collections.Generic.List<string>();
            Config.TOKEN_URL = Server.TokenUrl;
            Util.isDebug = false;
            DeviceNetworkInformation.IsNetworkAvailable = network;
            IsolatedStorageSettings.Reload();
            App = new App();
            PhoneDevice.Frame = App.RootFrame;
            Deployment.Current.Dispatcher.Run(() => PhoneApplicationService.Current.RaiseLaunching());
            App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            Deployment.Current.Dispatcher.Pump();
        }

        public T WaitForPage<T>(int timeout = 20000) where T : class
        {
            Assert.True(PhoneDevice.WaitFor(() => PhoneDevice.Page is T || !App.IsRunning, timeout), "page " + typeof(T).Name + " did not open; screen:\n" + PhoneDevice.Describe());
            Assert.True(App.IsRunning, "the app ended: " + App.EndedBy);
            return PhoneDevice.Page as T;
        }

        /// <summary>
        /// Pumps until the screen shows the text and the replies still on their way have landed
        /// (the server has had no request open for a short while).
        /// </summary>
        public string WaitForScreen(string text, int timeout = 10000)
        {
            PhoneDevice.WaitFor(() => PhoneDevice.Describe().Contains(text) && Volatile.Read(ref Server.Open) == 0
                && Environment.TickCount64 - Interlocked.Read(ref Server.LastAnswered) > 300, timeout);
            string screen = PhoneDevice.Describe();
            Assert.True(screen.Contains(text), "\"" + text + "\" not on the screen:\n" + screen);
            return screen;
        }

        public void Tap(string key)
        {
            object target = PhoneDevice.Find(key);
            Assert.True(target != null, "nothing to tap named \"" + key + "\"; screen:\n" + PhoneDevice.Describe());
            PhoneDevice.Tap(target);
            Deployment.Current.Dispatcher.Pump();
        }

        /// <summary>
        /// Unloads the shown page of the app run before, as the end of its process would, so its
        /// refresh thread stops (on the phone the threads end with the app).
        /// </summary>
        private static void EndPages()
        {
            if (PhoneDevice.Frame != null) PhoneDevice.Frame.Content = null;
        }

        public void Dispose()
        {
            EndPages();
            Server.Dispose();
            // Replies still on their way land in this app, as they would before its process ended.
            PhoneDevice.Wait(300);
            Deployment.Current.Dispatcher.Clear();
            Popup.CloseAll();
        }
    }
}
