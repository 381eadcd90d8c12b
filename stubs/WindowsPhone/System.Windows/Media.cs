// Stand-in for the Windows Phone 7.1 SDK (Silverlight runtime): colours, brushes, images, shapes,
// text runs and the visual tree helper. Shapes keep their geometry; nothing is drawn.
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2"); }
        public override bool Equals(object obj) { return obj is Color && ((Color)obj).ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Color a, Color b) { return a.Equals(b); }
        public static bool operator !=(Color a, Color b) { return !a.Equals(b); }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color DarkGray { get { return Color.FromArgb(255, 169, 169, 169); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color Magenta { get { return Color.FromArgb(255, 255, 0, 255); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Purple { get { return Color.FromArgb(255, 128, 0, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }

        /// <summary>The name of a known colour, or its #AARRGGBB form.</summary>
        public static string NameOf(Color c)
        {
            foreach (System.Reflection.PropertyInfo p in typeof(Colors).GetProperties())
            {
                if (p.PropertyType == typeof(Color) && (Color)p.GetValue(null, null) == c) return p.Name;
            }
            return c.ToString();
        }
    }

    public class Brush : DependencyObject
    {
        public double Opacity { get; set; }
        public Brush() { Opacity = 1; }
    }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public override string ToString() { return Colors.NameOf(Color); }
    }

    public class ImageSource : DependencyObject { }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class FontFamily
    {
        public string Source { get; private set; }
        public FontFamily(string familyName) { Source = familyName; }
    }

    public class PointCollection : List<Point> { }

    public static class VisualTreeHelper
    {
        private static List<UIElement> Children(DependencyObject reference)
        {
            UIElement el = reference as UIElement;
            return el == null ? new List<UIElement>() : new List<UIElement>(el.TreeChildren);
        }

        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference)[childIndex]; }
        public static DependencyObject GetParent(DependencyObject reference)
        {
            UIElement el = reference as UIElement;
            return el == null ? null : el.logicalParent;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : System.Windows.Media.ImageSource { }

    public class BitmapImage : BitmapSource
    {
        public Uri UriSource { get; set; }
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public override string ToString() { return UriSource == null ? "" : UriSource.ToString(); }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public class Shape : FrameworkElement
    {
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
        public double StrokeThickness { get; set; }
        public Shape() { StrokeThickness = 1; }
    }

    public class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    public class Polyline : Shape
    {
        public PointCollection Points { get; set; }
        public Polyline() { Points = new PointCollection(); }
    }

    public class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public class Ellipse : Shape { }
}

namespace System.Windows.Documents
{
    using System.Windows.Media;

    public class TextElement : DependencyObject
    {
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }

    public class Inline : TextElement { }

    public class Run : Inline
    {
        public string Text { get; set; }
    }

    public class InlineCollection : List<Inline>
    {
        private readonly TextBlock owner;
        internal InlineCollection(TextBlock owner) { this.owner = owner; }

        public new void Add(Inline item)
        {
            base.Add(item);
            Run run = item as Run;
            if (run != null) owner.AppendRun(run);
        }

        internal void ClearSilently() { base.Clear(); }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point position;
        public MouseEventArgs(Point position) { this.position = position; }

        /// <summary>Nothing is laid out, so the touch point is the same against every element.</summary>
        public Point GetPosition(UIElement relativeTo) { return position; }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
        public MouseButtonEventArgs(Point position) : base(position) { }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class ManipulationStartedEventArgs : RoutedEventArgs
    {
        public Point ManipulationOrigin { get; private set; }
        public ManipulationStartedEventArgs(Point origin) { ManipulationOrigin = origin; }
    }

    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public Point ManipulationOrigin { get; private set; }
        public Point Translation { get; private set; }
        public bool IsCompleted { get; private set; }
        public ManipulationDeltaEventArgs(Point origin, Point translation) { ManipulationOrigin = origin; Translation = translation; }
        /// <summary>
        /// Complete only sets IsCompleted here. In Silverlight it ends the manipulation, so no
        /// further ManipulationDelta events follow and ManipulationCompleted is raised.
        /// </summary>
        public void Complete() { IsCompleted = true; }
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public Point ManipulationOrigin { get; private set; }
        public Point TotalTranslation { get; private set; }
        public ManipulationCompletedEventArgs(Point origin, Point totalTranslation) { ManipulationOrigin = origin; TotalTranslation = totalTranslation; }
    }
}

// Namespaces the app's files import without using a type from them.
namespace System.Windows.Ink { public class InkPlaceholder { } }
namespace System.Windows.Media.Animation { public class AnimationPlaceholder { } }
namespace System.Windows.Automation { public class AutomationPlaceholder { } }
namespace System.Windows.Automation.Peers { public class AutomationPeersPlaceholder { } }
namespace System.Windows.Automation.Provider { public class AutomationProviderPlaceholder { } }
namespace System.Windows.Resources { public class ResourcesPlaceholder { } }
namespace Microsoft.Phone.Marketplace { public class MarketplacePlaceholder { } }
