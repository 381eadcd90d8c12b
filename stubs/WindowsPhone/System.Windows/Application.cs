// Stand-in for the Windows Phone 7.1 SDK (Silverlight runtime): the application object, the UI-thread
// dispatcher, message boxes and the deployment.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
    }

    public class Application
    {
        private static Application current;
        private UIElement rootVisual;

        public static Application Current { get { return current; } }

        public ResourceDictionary Resources { get; set; }
        public System.Windows.Interop.SilverlightHost Host { get; private set; }
        public List<object> ApplicationLifetimeObjects { get; private set; }

        /// <summary>False once the app has ended (an unhandled exception, as App.Quit throws).</summary>
        public bool IsRunning { get; private set; }
        public Exception EndedBy { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler Exit;

        public Application()
        {
            current = this;
            Resources = new ResourceDictionary();
            Host = new System.Windows.Interop.SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
            IsRunning = true;
        }

        public UIElement RootVisual
        {
            get { return rootVisual; }
            set { rootVisual = value; }
        }

        /// <summary>
        /// As on the phone: the handler hears of the exception, and unless it marks it handled the
        /// app ends.
        /// </summary>
        public void RaiseUnhandledException(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, args);
            if (!args.Handled && IsRunning)
            {
                IsRunning = false;
                EndedBy = ex;
                if (Exit != null) Exit(this, EventArgs.Empty);
            }
        }

        /// <summary>Reads the XAML embedded at the URI's path and applies it to the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            int comp = path.IndexOf(";component", StringComparison.Ordinal);
            if (comp >= 0) path = path.Substring(comp + ";component".Length);
            Assembly asm = component.GetType().Assembly;
            using (Stream s = OpenResource(asm, path))
            {
                if (s == null) throw new InvalidOperationException("no XAML resource " + path);
                System.Windows.Markup.PhoneXamlReader.Load(component, s);
            }
        }

        /// <summary>The embedded resource named by an app path, compared without case.</summary>
        public static Stream OpenResource(Assembly asm, string path)
        {
            foreach (string name in asm.GetManifestResourceNames())
            {
                if (string.Equals(name, path, StringComparison.OrdinalIgnoreCase)) return asm.GetManifestResourceStream(name);
            }
            return null;
        }
    }

    public class Deployment
    {
        private static readonly Deployment current = new Deployment();
        public static Deployment Current { get { return current; } }
        public System.Windows.Threading.Dispatcher Dispatcher { get; private set; }
        private Deployment() { Dispatcher = new System.Windows.Threading.Dispatcher(); }
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel, Yes, No }

    public static class MessageBox
    {
        /// <summary>
        /// Whoever drives the phone answers here (the host asks its user, a test answers itself);
        /// with nobody set, OK.
        /// </summary>
        public static Func<string, string, MessageBoxButton, MessageBoxResult> Answer;

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Func<string, string, MessageBoxButton, MessageBoxResult> answer = Answer;
            return answer == null ? MessageBoxResult.OK : answer(messageBoxText, caption, button);
        }
    }
}

namespace System.Windows.Interop
{
    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; private set; }
        public SilverlightHost() { Settings = new Settings(); }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The one UI thread: BeginInvoke from any thread queues the work, and whoever runs the phone
    /// (the host or a test) pumps the queue on its thread. An exception from the work goes to the
    /// application as an unhandled exception.
    /// </summary>
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly object gate = new object();
        private Thread uiThread;

        public void BeginInvoke(Action a)
        {
            lock (gate)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(gate);
            }
        }

        public void BeginInvoke(Delegate d, params object[] args)
        {
            BeginInvoke(() => d.DynamicInvoke(args));
        }

        public bool CheckAccess() { return uiThread == null || uiThread == Thread.CurrentThread; }

        /// <summary>Runs queued work until the queue is empty; returns how many items ran.</summary>
        public int Pump()
        {
            uiThread = Thread.CurrentThread;
            int n = 0;
            while (true)
            {
                Action a;
                lock (gate)
                {
                    if (queue.Count == 0) return n;
                    a = queue.Dequeue();
                }
                n++;
                Run(a);
            }
        }

        /// <summary>Waits up to the timeout for work, then runs what is queued.</summary>
        public int PumpWait(int milliseconds)
        {
            lock (gate)
            {
                if (queue.Count == 0) Monitor.Wait(gate, milliseconds);
            }
            return Pump();
        }

        /// <summary>Runs an action on the UI thread now, as the touch screen or a key would.</summary>
        public void Run(Action a)
        {
            uiThread = Thread.CurrentThread;
            Application app = Application.Current;
            if (app != null && !app.IsRunning) return;
            try
            {
                a();
            }
            catch (Exception ex)
            {
                if (app == null) throw;
                app.RaiseUnhandledException(ex);
            }
        }

        /// <summary>Drops queued work (a new phone session).</summary>
        public void Clear()
        {
            lock (gate) queue.Clear();
        }
    }
}
