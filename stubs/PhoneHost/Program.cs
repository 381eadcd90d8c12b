// Stand-in for the phone starting the app: points the app at the token server given as its
// argument (Config.TOKEN_URL, with the debug switch off so requests follow the server1 handed out),
// creates App, raises Launching, navigates to the manifest's start page and pumps the UI thread,
// reading the user's commands on standard input. When its loop ends the whole process ends, as the
// app's threads ended with the app on the phone.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using LORVILIA;
using LORVILIA.Code.config;
using LORVILIA.Code.util;
using Microsoft.Phone;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace PhoneHost
{
    public static class Program
    {
        private static readonly BlockingCollection<string> input = new BlockingCollection<string>();

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: PhoneHost <token server URL> [--network-off]");
                return 2;
            }
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) input.Add(line);
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            MessageBox.Answer = (text, caption, button) =>
            {
                Console.WriteLine("[message] " + caption + ": " + text + (button == MessageBoxButton.OKCancel ? "  (ok/cancel)" : "  (ok)"));
                string answer;
                // Once standard input has ended, every message box is answered OK here, and any
                // typed answer that does not start with "c" also counts as OK. On the phone,
                // MessageBox.Show waits until the user taps a button.
                if (!input.TryTake(out answer, Timeout.Infinite)) answer = "ok";
                return button == MessageBoxButton.OKCancel && answer.Trim().ToLower().StartsWith("c") ? MessageBoxResult.Cancel : MessageBoxResult.OK;
            };
            MarketplaceDetailTask.Opened += t => Console.WriteLine("[store] the store page of " + t.ContentIdentifier + " would open here");

            Config.TOKEN_URL = args[0];
            Util.isDebug = false;
            // Here the network flag is set once from the command line. On the phone,
            // DeviceNetworkInformation.IsNetworkAvailable is read-only and follows the device's
            // real connection.
            DeviceNetworkInformation.IsNetworkAvailable = !args.Contains("--network-off");

            App app = new App();
            PhoneDevice.Frame = app.RootFrame;
            bool ended = false;
            app.Exit += (s, e) => ended = true;
            Deployment.Current.Dispatcher.Run(() => PhoneApplicationService.Current.RaiseLaunching());
            XDocument manifest = XDocument.Load(Application.OpenResource(typeof(App).Assembly, "/Properties/WMAppManifest.xml"));
            string start = manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            app.RootFrame.Navigate(new Uri("/" + start, UriKind.Relative));

            while (!ended)
            {
                Deployment.Current.Dispatcher.PumpWait(50);
                string command;
                if (!input.TryTake(out command))
                {
                    if (input.IsCompleted) break;
                    continue;
                }
                if (!Execute(command.Trim())) break;
                if (!ended) PhoneDevice.Wait(300);
            }
            if (ended) Console.WriteLine("[app ended" + (app.EndedBy != null ? ": " + app.EndedBy.GetType().Name + " " + app.EndedBy.Message : "") + "]");
            Environment.Exit(0);
            return 0;
        }

        private static bool Execute(string command)
        {
            string[] w = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            string rest = command.Substring(w[0].Length).Trim();
            switch (w[0])
            {
                case "screen":
                    Console.WriteLine(PhoneDevice.Describe());
                    break;
                case "tap":
                    object target = PhoneDevice.Find(rest);
                    if (target == null) Console.WriteLine("no element \"" + rest + "\" on the screen");
                    else PhoneDevice.Tap(target);
                    break;
                case "select":
                    Selector selector = w.Length > 2 ? PhoneDevice.Find(string.Join(" ", w.Skip(1).Take(w.Length - 2))) as Selector : null;
                    if (selector == null) Console.WriteLine("usage: select <list or pivot> <index>");
                    else PhoneDevice.Select(selector, int.Parse(w[w.Length - 1]));
                    break;
                case "type":
                    TextBox box = w.Length > 1 ? PhoneDevice.Find(w[1]) as TextBox : null;
                    if (box == null) Console.WriteLine("usage: type <text box> <text>");
                    else PhoneDevice.Type(box, rest.Substring(w[1].Length).Trim());
                    break;
                case "drag":
                    if (w.Length < 5) { Console.WriteLine("usage: drag <x1> <y1> <x2> <y2> [element]"); break; }
                    UIElement on = w.Length > 5 ? PhoneDevice.Find(string.Join(" ", w.Skip(5))) as UIElement : null;
                    PhoneDevice.Drag(on, new Point(double.Parse(w[1]), double.Parse(w[2])), new Point(double.Parse(w[3]), double.Parse(w[4])));
                    break;
                case "back":
                    if (!PhoneDevice.Back()) { Console.WriteLine("[app closed]"); return false; }
                    break;
                case "wait":
                    PhoneDevice.Wait((int)(double.Parse(w.Length > 1 ? w[1] : "1") * 1000));
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: screen, tap <name or text>, select <list> <index>, type <box> <text>, drag <x1> <y1> <x2> <y2> [element], back, wait <seconds>, quit");
                    break;
            }
            return true;
        }
    }
}
