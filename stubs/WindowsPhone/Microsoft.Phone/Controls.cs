// Stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.dll, Microsoft.Phone.Controls.dll): pages,
// the root frame with its navigation and back stack, and the pivot.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape, PortraitUp, PortraitDown, LandscapeLeft, LandscapeRight }

    public class PhoneApplicationPage : UserControl
    {
        public IApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;

        public PhoneApplicationPage()
        {
            NavigationContext = new NavigationContext();
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void PressBack(CancelEventArgs e)
        {
            if (BackKeyPress != null) BackKeyPress(this, e);
            OnBackKeyPress(e);
        }

        internal override double ScreenSize(bool width) { return width ? 480 : 800; }
    }

    /// <summary>
    /// The root frame: Navigate finds the XAML resource of the URI's path (without case), creates
    /// its x:Class, fills the query string (its values URL-decoded, as on the phone) and shows the
    /// page; GoBack returns to the page before.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService service;

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>The app's root frame can be set once the app starts; navigation works on it.</summary>
        public PhoneApplicationFrame()
        {
            service = new NavigationService(this);
        }

        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        /// <summary>
        /// BackStack yields the page objects themselves, unlike the SDK, where
        /// PhoneApplicationFrame.BackStack is a sequence of JournalEntry objects that carry each
        /// page's Source URI.
        /// </summary>
        public IEnumerable<PhoneApplicationPage> BackStack { get { return backStack; } }

        internal override double ScreenSize(bool width) { return width ? 480 : 800; }

        /// <summary>As on the phone, the navigation happens after the caller returns.</summary>
        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => NavigateNow(source));
            return true;
        }

        private void NavigateNow(Uri source)
        {
            string raw = source.OriginalString;
            string path = raw;
            string query = "";
            int q = raw.IndexOf('?');
            if (q >= 0)
            {
                path = raw.Substring(0, q);
                query = raw.Substring(q + 1);
            }
            PhoneApplicationPage page;
            try
            {
                page = CreatePage(path);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                NavigationFailedEventArgs failed = new NavigationFailedEventArgs(source, ex);
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (!failed.Handled) throw ex;
                return;
            }
            foreach (string part in query.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                page.NavigationContext.QueryString[key] = eq < 0 ? "" : System.Net.WebUtility.UrlDecode(part.Substring(eq + 1));
            }
            PhoneApplicationPage old = Content as PhoneApplicationPage;
            if (old != null) backStack.Push(old);
            Show(page, source);
        }

        private void Show(PhoneApplicationPage page, Uri source)
        {
            page.NavigationService = service;
            CurrentSource = source;
            Content = page;
            // Only the Navigated event is raised here: the pages get no OnNavigatedTo or
            // OnNavigatedFrom call and no Navigating event is raised, unlike the SDK frame, which
            // calls those page overrides on every navigation, including going back.
            if (Navigated != null) Navigated(this, new NavigationEventArgs(page, source));
        }

        private static PhoneApplicationPage CreatePage(string path)
        {
            Assembly asm = Application.Current.GetType().Assembly;
            string cls;
            using (Stream s = Application.OpenResource(asm, path))
            {
                if (s == null) throw new InvalidOperationException("No XAML found at the specified location: " + path);
                cls = System.Windows.Markup.PhoneXamlReader.ClassOf(s);
            }
            Type type = asm.GetType(cls, true, false);
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        public void GoBack()
        {
            if (backStack.Count == 0) throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                PhoneApplicationPage page = backStack.Pop();
                // CurrentSource is passed on unchanged, so after GoBack the frame, its
                // NavigationService and the Navigated event still report the URI of the page that
                // was left. In the SDK they report the URI of the page that was returned to.
                Show(page, CurrentSource);
            });
        }

        /// <summary>
        /// The hardware back key: the page may cancel it; otherwise the frame goes back, and with
        /// nothing to go back to the app closes. Returns false when the app closed.
        /// </summary>
        public bool PressBack()
        {
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            CancelEventArgs e = new CancelEventArgs();
            if (page != null) page.PressBack(e);
            if (e.Cancel) return true;
            if (CanGoBack)
            {
                GoBack();
                return true;
            }
            Content = null;
            if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.RaiseClosing();
            return false;
        }
    }

    public class PivotItem : ContentControl
    {
        private object header;
        public object Header
        {
            get { return header; }
            set
            {
                object old = header;
                header = value;
                ReplaceChild(old, value);
            }
        }

        internal override IEnumerable<UIElement> TreeChildren
        {
            get
            {
                UIElement h = header as UIElement;
                if (h != null) yield return h;
                foreach (UIElement c in base.TreeChildren) yield return c;
            }
        }
    }

    /// <summary>
    /// Pivot: its items are PivotItems. The first item is selected as soon as there is one; the
    /// selection is announced when the pivot is shown, or at once if it is shown already.
    /// </summary>
    public class Pivot : Selector
    {
        private object title;
        private bool initialPending;

        public object Title
        {
            get { return title; }
            set
            {
                object old = title;
                title = value;
                ReplaceChild(old, value);
            }
        }

        internal override IEnumerable<UIElement> TreeChildren
        {
            get
            {
                UIElement t = title as UIElement;
                if (t != null) yield return t;
                foreach (UIElement c in base.TreeChildren) yield return c;
            }
        }

        internal override FrameworkElement CreateContainer(object item)
        {
            PivotItem pi = item as PivotItem;
            if (pi != null) return pi;
            pi = new PivotItem();
            Fill(pi, item);
            return pi;
        }

        internal override void ItemInserted(int index, object item)
        {
            base.ItemInserted(index, item);
            if (SelectedIndex == -1)
            {
                Select(0, false);
                if (isLoaded) RaiseSelectionChanged(null); else initialPending = true;
            }
        }

        internal override void OnLoadedInternal()
        {
            if (initialPending)
            {
                initialPending = false;
                if (SelectedIndex >= 0) RaiseSelectionChanged(null);
            }
        }
    }
}

namespace System.Windows.Navigation
{
    using Microsoft.Phone.Controls;

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; private set; }
        public NavigationContext() { QueryString = new Dictionary<string, string>(); }
    }

    public class NavigationService
    {
        private readonly PhoneApplicationFrame frame;
        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public Uri CurrentSource { get { return frame.CurrentSource; } }
    }

    public class NavigationEventArgs : EventArgs
    {
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
        public NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
}
