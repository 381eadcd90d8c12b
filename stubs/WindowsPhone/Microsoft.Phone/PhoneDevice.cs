// Stand-in for the phone device itself (screen, touch and keys), which the SDK does not expose: what
// the phone shows, as text, and the user's touches on it. The phone host and the tests drive the
// app through this.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    public static class PhoneDevice
    {
        /// <summary>The app's root frame.</summary>
        public static PhoneApplicationFrame Frame;

        public static PhoneApplicationPage Page { get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; } }

        /// <summary>Pumps the UI thread for the given time.</summary>
        public static void Wait(int milliseconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            do
            {
                Deployment.Current.Dispatcher.PumpWait(Math.Max(1, Math.Min(50, milliseconds - (int)sw.ElapsedMilliseconds)));
            } while (sw.ElapsedMilliseconds < milliseconds);
        }

        /// <summary>Pumps the UI thread until the condition holds; false if it did not within the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                Deployment.Current.Dispatcher.Pump();
                if (condition()) return true;
                if (sw.ElapsedMilliseconds > timeoutMilliseconds) return false;
                Deployment.Current.Dispatcher.PumpWait(20);
            }
        }

        /// <summary>The trees shown now: the open popups (newest first), then the page.</summary>
        public static IEnumerable<UIElement> Shown()
        {
            foreach (Popup p in Popup.OpenPopups.Reverse()) if (p.Child != null) yield return p.Child;
            if (Page != null) yield return Page;
        }

        private static IEnumerable<UIElement> Visible(UIElement root)
        {
            if (root.Visibility != Visibility.Visible) yield break;
            yield return root;
            foreach (UIElement c in ShownChildren(root))
            {
                foreach (UIElement d in Visible(c)) yield return d;
            }
        }

        /// <summary>
        /// The children on the screen: an items control's item containers (not its template), and
        /// of a pivot item that is not selected only its header.
        /// </summary>
        private static IEnumerable<UIElement> ShownChildren(UIElement e)
        {
            PivotItem pi = e as PivotItem;
            Pivot owner = pi == null ? null : Owner(pi) as Pivot;
            if (owner != null && owner.SelectedItem != pi)
            {
                if (pi.Header is UIElement) yield return (UIElement)pi.Header;
                yield break;
            }
            ItemsControl ic = e as ItemsControl;
            if (ic == null)
            {
                foreach (UIElement c in e.TreeChildren) yield return c;
                yield break;
            }
            Pivot pivot = e as Pivot;
            if (pivot != null && pivot.Title is UIElement) yield return (UIElement)pivot.Title;
            foreach (FrameworkElement c in ic.containers) yield return c;
        }

        /// <summary>
        /// The element or app-bar entry a user means by a key: an x:Name, or the text it shows
        /// (first match in the open popups, then the page, then the app bar). "key#n" takes the
        /// n-th match (from 1).
        /// </summary>
        public static object Find(string key)
        {
            int nth = 1;
            int hash = key.LastIndexOf('#');
            if (hash > 0 && int.TryParse(key.Substring(hash + 1), out nth)) key = key.Substring(0, hash); else nth = 1;
            List<object> found = new List<object>();
            foreach (UIElement root in Shown())
            {
                foreach (UIElement e in Visible(root))
                {
                    FrameworkElement fe = e as FrameworkElement;
                    if (fe != null && (fe.Name == key || TextOf(fe) == key)) found.Add(e);
                }
            }
            // A type name finds the elements of that type (an unnamed pivot, list or row button).
            if (found.Count == 0)
            {
                foreach (UIElement root in Shown()) found.AddRange(Visible(root).Where(e => e.GetType().Name == key));
            }
            if (Page != null && Page.ApplicationBar != null)
            {
                foreach (ApplicationBarIconButton b in Page.ApplicationBar.Buttons) if (b.Text == key) found.Add(b);
                foreach (ApplicationBarMenuItem m in Page.ApplicationBar.MenuItems) if (m.Text == key) found.Add(m);
            }
            return found.Count >= nth ? found[nth - 1] : null;
        }

        private static string TextOf(FrameworkElement e)
        {
            TextBlock tb = e as TextBlock;
            if (tb != null) return tb.Text;
            TextBox box = e as TextBox;
            if (box != null) return box.Text;
            ContentControl cc = e as ContentControl;
            if (cc != null && cc.Content is string) return (string)cc.Content;
            PivotItem pi = e as PivotItem;
            if (pi != null && pi.Header is string) return (string)pi.Header;
            return null;
        }

        /// <summary>
        /// A tap: an app-bar entry or button is clicked, a pivot header selects its item, a list
        /// row is selected, and the touch goes down and up through the element and its parents.
        /// </summary>
        public static void Tap(object target)
        {
            ApplicationBarIconButton ib = target as ApplicationBarIconButton;
            if (ib != null) { Deployment.Current.Dispatcher.Run(ib.RaiseClick); return; }
            ApplicationBarMenuItem mi = target as ApplicationBarMenuItem;
            if (mi != null) { Deployment.Current.Dispatcher.Run(mi.RaiseClick); return; }
            Deployment.Current.Dispatcher.Run(() => TapElement((UIElement)target));
        }

        private static void TapElement(UIElement target)
        {
            MouseButtonEventArgs down = new MouseButtonEventArgs(new Point(0, 0)) { OriginalSource = target };
            for (UIElement e = target; e != null; e = e.logicalParent as UIElement) e.RaiseMouseLeftButtonDown(down);
            MouseButtonEventArgs up = new MouseButtonEventArgs(new Point(0, 0)) { OriginalSource = target };
            for (UIElement e = target; e != null; e = e.logicalParent as UIElement) e.RaiseMouseLeftButtonUp(up);
            TextBox box = target as TextBox;
            if (box != null) box.RaiseGotFocus();
            for (UIElement e = target; e != null; e = e.logicalParent as UIElement)
            {
                Button b = e as Button;
                if (b != null) { b.RaiseClick(); return; }
                PivotItem pi = e as PivotItem;
                Pivot pivot = pi == null ? null : Owner(pi) as Pivot;
                if (pivot != null) { pivot.SelectedIndex = pivot.Items.IndexOf(pi); return; }
                ListBoxItem li = e as ListBoxItem;
                ItemsControl owner = li == null ? null : Owner(li);
                if (owner is Selector)
                {
                    ((Selector)owner).SelectedIndex = owner.containers.IndexOf(li);
                    return;
                }
            }
        }

        /// <summary>The items control a container belongs to.</summary>
        private static ItemsControl Owner(FrameworkElement container)
        {
            for (DependencyObject e = container.logicalParent; e != null; e = ((UIElement)e).logicalParent)
            {
                ItemsControl ic = e as ItemsControl;
                if (ic != null) return ic;
            }
            return null;
        }

        public static void Select(Selector selector, int index)
        {
            Deployment.Current.Dispatcher.Run(() => selector.SelectedIndex = index);
        }

        public static void Type(TextBox box, string text)
        {
            Deployment.Current.Dispatcher.Run(() => { box.RaiseGotFocus(); box.Text = text; });
        }

        /// <summary>
        /// A drag on an element (the page when null): the manipulation starts at the first point,
        /// moves in steps with mouse moves, and completes at the second.
        /// </summary>
        public static void Drag(UIElement target, Point from, Point to)
        {
            target = target ?? Page;
            Deployment.Current.Dispatcher.Run(() =>
            {
                List<UIElement> chain = new List<UIElement>();
                for (UIElement e = target; e != null; e = e.logicalParent as UIElement) chain.Add(e);
                foreach (UIElement e in chain) e.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(from) { OriginalSource = target });
                foreach (UIElement e in chain) e.RaiseManipulationStarted(new ManipulationStartedEventArgs(from) { OriginalSource = target });
                const int steps = 5;
                for (int i = 1; i <= steps; i++)
                {
                    Point p = new Point(from.X + (to.X - from.X) * i / steps, from.Y + (to.Y - from.Y) * i / steps);
                    foreach (UIElement e in chain) e.RaiseMouseMove(new MouseEventArgs(p) { OriginalSource = target });
                    foreach (UIElement e in chain) e.RaiseManipulationDelta(new ManipulationDeltaEventArgs(p, new Point(p.X - from.X, p.Y - from.Y)) { OriginalSource = target });
                }
                foreach (UIElement e in chain) e.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(to) { OriginalSource = target });
                foreach (UIElement e in chain) e.RaiseManipulationCompleted(new ManipulationCompletedEventArgs(to, new Point(to.X - from.X, to.Y - from.Y)) { OriginalSource = target });
            });
        }

        /// <summary>The hardware back key; false when the app closed.</summary>
        public static bool Back()
        {
            bool stays = true;
            Deployment.Current.Dispatcher.Run(() => stays = Frame.PressBack());
            return stays;
        }

        /// <summary>What the screen shows, as text: the open popups, the page's tree, and the app bar.</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Popup p in Popup.OpenPopups.Reverse())
            {
                if (p.Child == null) continue;
                sb.AppendLine("[popup]");
                Describe(p.Child, 1, sb);
            }
            PhoneApplicationPage page = Page;
            if (page == null) return sb.Append("(no page)").ToString();
            sb.AppendLine("[page " + page.GetType().FullName + "]");
            Describe(page, 1, sb);
            if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            {
                sb.AppendLine("[app bar]");
                foreach (ApplicationBarIconButton b in page.ApplicationBar.Buttons) sb.AppendLine("  button \"" + b.Text + "\"");
                foreach (ApplicationBarMenuItem m in page.ApplicationBar.MenuItems) sb.AppendLine("  menu \"" + m.Text + "\"");
            }
            return sb.ToString();
        }

        private static string N(double v) { return v.ToString("0.#", CultureInfo.InvariantCulture); }

        private static void Describe(UIElement e, int depth, StringBuilder sb)
        {
            if (e.Visibility != Visibility.Visible) return;
            FrameworkElement fe = e as FrameworkElement;
            List<string> parts = new List<string> { e.GetType().Name };
            if (fe != null && !string.IsNullOrEmpty(fe.Name)) parts.Add("#" + fe.Name);
            TextBlock tb = e as TextBlock;
            if (tb != null) parts.Add("\"" + tb.Text + "\"" + (tb.Foreground != null ? " " + tb.Foreground : ""));
            TextBox box = e as TextBox;
            if (box != null) parts.Add("[" + box.Text + "]");
            ContentControl cc = e as ContentControl;
            if (cc != null && cc.Content != null && !(cc.Content is UIElement)) parts.Add("\"" + cc.Content + "\"");
            Control ctl = e as Control;
            if (e is Button && ctl.Foreground != null) parts.Add(ctl.Foreground.ToString());
            ImageButton(e, parts);
            Image img = e as Image;
            if (img != null && img.Source != null) parts.Add(img.Source.ToString());
            PivotItem pi = e as PivotItem;
            if (pi != null && pi.Header is string) parts.Add("header \"" + pi.Header + "\"");
            Selector sel = e as Selector;
            if (sel != null) parts.Add("selected " + sel.SelectedIndex);
            ProgressBar bar = e as ProgressBar;
            if (bar != null) parts.Add("value " + N(bar.Value));
            Line line = e as Line;
            if (line != null) parts.Add("(" + N(line.X1) + "," + N(line.Y1) + ")-(" + N(line.X2) + "," + N(line.Y2) + ") " + line.Stroke);
            Polyline poly = e as Polyline;
            if (poly != null) parts.Add(poly.Points.Count + " points " + poly.Stroke);
            Rectangle rect = e as Rectangle;
            if (rect != null) parts.Add(N(rect.Width) + "x" + N(rect.Height) + " " + rect.Fill);
            if (e.Opacity == 0) parts.Add("(transparent)");
            if (fe != null && fe.logicalParent is Canvas) parts.Add("at " + N(Canvas.GetLeft(fe)) + "," + N(Canvas.GetTop(fe)));
            sb.Append(new string(' ', depth * 2)).AppendLine(string.Join(" ", parts));
            PivotItem shown = e as PivotItem;
            Pivot owner = shown == null ? null : Owner(shown) as Pivot;
            if (owner != null && owner.SelectedItem != shown)
            {
                sb.Append(new string(' ', depth * 2 + 2)).AppendLine("(not shown)");
                return;
            }
            foreach (UIElement c in ShownChildren(e)) Describe(c, depth + 1, sb);
        }

        private static void ImageButton(UIElement e, List<string> parts)
        {
            System.Reflection.PropertyInfo p = e.GetType().GetProperty("ImageSource");
            object src = p == null ? null : p.GetValue(e, null);
            if (src != null) parts.Add(src.ToString());
            // Text of other controls (the article's scrollable text block).
            p = e is TextBlock || e is TextBox ? null : e.GetType().GetProperty("Text");
            if (p != null) parts.Add("\"" + p.GetValue(e, null) + "\"");
        }
    }
}
