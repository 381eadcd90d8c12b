// Stand-in for the Windows Phone 7.1 SDK (Silverlight runtime): dependency objects, elements and the
// element tree. A plain object model: values are held and read back, nothing is measured or drawn.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    public class PropertyMetadata
    {
        public object DefaultValue { get; private set; }
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
    }

    public sealed class DependencyProperty
    {
        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        internal object DefaultValue;

        private DependencyProperty() { }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, DefaultValue = typeMetadata == null ? null : typeMetadata.DefaultValue };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : dp.DefaultValue;
        }

        /// <summary>
        /// SetValue here only stores the value. It does no type check, no cross-thread check and
        /// runs no property-changed callback. Silverlight throws for a value of the wrong type or a
        /// call made off the UI thread, and runs the metadata's callback.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
        }

        public void ClearValue(DependencyProperty dp)
        {
            values.Remove(dp);
        }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
        public override string ToString() { return Left + "," + Top + "," + Right + "," + Bottom; }
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Point(double x, double y) : this() { X = x; Y = y; }
        public override string ToString() { return X + "," + Y; }
    }

    public struct Size
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Size(double width, double height) : this() { Width = width; Height = height; }
    }

    public struct GridLength
    {
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>A style's setter: the property's name and its XAML value.</summary>
    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public class Style
    {
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; private set; }
        public Style() { Setters = new List<Setter>(); }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }

    /// <summary>
    /// A template kept as markup; the loader builds one element tree from it per item.
    /// </summary>
    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Markup;
        internal object Component;

        public DependencyObject LoadContent()
        {
            return Markup == null ? null : System.Windows.Markup.PhoneXamlReader.LoadTemplate(this);
        }
    }

    public class UIElement : DependencyObject
    {
        private Visibility visibility;
        public double Opacity { get; set; }
        public bool AllowDrop { get; set; }
        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        public UIElement() { Opacity = 1; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal DependencyObject logicalParent;

        /// <summary>The children the tree holds under this element, in order.</summary>
        internal virtual IEnumerable<UIElement> TreeChildren { get { yield break; } }

        internal virtual void RaiseMouseLeftButtonDown(MouseButtonEventArgs e) { if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, e); }
        internal virtual void RaiseMouseLeftButtonUp(MouseButtonEventArgs e) { if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, e); }
        internal virtual void RaiseMouseMove(MouseEventArgs e) { if (MouseMove != null) MouseMove(this, e); }
        internal virtual void RaiseManipulationStarted(ManipulationStartedEventArgs e) { if (ManipulationStarted != null) ManipulationStarted(this, e); }
        internal virtual void RaiseManipulationDelta(ManipulationDeltaEventArgs e) { if (ManipulationDelta != null) ManipulationDelta(this, e); }
        internal virtual void RaiseManipulationCompleted(ManipulationCompletedEventArgs e) { if (ManipulationCompleted != null) ManipulationCompleted(this, e); }

        internal bool HasMouseHandlers { get { return MouseLeftButtonDown != null || MouseLeftButtonUp != null; } }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        internal bool isLoaded;
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();
        internal readonly List<System.Windows.Data.Binding> bindings = new List<System.Windows.Data.Binding>();

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
            MaxWidth = double.PositiveInfinity;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double MaxWidth { get; set; }
        public double MinWidth { get; set; }
        /// <summary>
        /// The constructor leaves MaxHeight at 0 here, unlike Silverlight, where it defaults to
        /// positive infinity as MaxWidth does.
        /// </summary>
        public double MaxHeight { get; set; }
        public double MinHeight { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public object Tag { get; set; }
        private Style style;
        public Style Style
        {
            get { return style; }
            set
            {
                style = value;
                if (value != null)
                {
                    // Each setter writes over the element's current values at once, so a value set
                    // before the style is lost. In Silverlight a locally set value wins over a
                    // style setter.
                    foreach (Setter setter in value.Setters) System.Windows.Markup.PhoneXamlReader.SetProperty(this, setter.Property, setter.Value);
                }
            }
        }
        public ResourceDictionary Resources { get; set; }

        /// <summary>No layout pass: the set size, else the parent's, down to the screen of a page.</summary>
        public double ActualWidth { get { return Actual(true); } }
        public double ActualHeight { get { return Actual(false); } }

        internal virtual double ScreenSize(bool width) { return 0; }

        private double Actual(bool width)
        {
            // Silverlight reports 0 until layout has run. Here a NaN size falls back to the
            // parent's, and an element with no size anywhere above it gets ScreenSize, which is 0
            // unless overridden.
            double own = width ? Width : Height;
            if (!double.IsNaN(own)) return own;
            FrameworkElement parent = Parent as FrameworkElement;
            if (parent != null) return parent.Actual(width);
            return ScreenSize(width);
        }

        public DependencyObject Parent { get { return logicalParent; } }

        public object DataContext
        {
            get
            {
                if (hasDataContext) return dataContext;
                FrameworkElement parent = Parent as FrameworkElement;
                return parent == null ? null : parent.DataContext;
            }
            set
            {
                dataContext = value;
                hasDataContext = true;
                DataContextChanged();
            }
        }

        internal void DataContextChanged()
        {
            foreach (System.Windows.Data.Binding b in bindings) b.Refresh();
            foreach (UIElement child in TreeChildren)
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null && !fe.hasDataContext) fe.DataContextChanged();
            }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            object found;
            if (names.TryGetValue(name, out found)) return found;
            foreach (UIElement child in TreeChildren)
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe == null) continue;
                if (fe.Name == name) return fe;
                found = fe.FindName(name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>True when the element hangs under a shown frame or an open popup.</summary>
        internal bool IsInShownTree
        {
            get
            {
                DependencyObject node = this;
                while (node != null)
                {
                    if (node is Microsoft.Phone.Controls.PhoneApplicationFrame) return true;
                    System.Windows.Controls.Primitives.Popup popup = node as System.Windows.Controls.Primitives.Popup;
                    if (popup != null) return popup.IsOpen;
                    UIElement el = node as UIElement;
                    node = el == null ? null : el.logicalParent;
                }
                return false;
            }
        }

        /// <summary>Called when this element joins a parent: queues Loaded for the subtree if the tree is shown.</summary>
        internal void Attached()
        {
            if (!isLoaded && IsInShownTree)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (IsInShownTree) RaiseLoaded();
                });
            }
            DataContextChanged();
        }

        /// <summary>Called when this element leaves its parent or its tree stops being shown.</summary>
        internal void Detached()
        {
            if (isLoaded) RaiseUnloaded();
        }

        internal void RaiseLoaded()
        {
            if (isLoaded) return;
            isLoaded = true;
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            OnLoadedInternal();
            foreach (UIElement child in new List<UIElement>(TreeChildren))
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null) fe.RaiseLoaded();
            }
            if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
        }

        internal virtual void OnLoadedInternal() { }

        internal void RaiseUnloaded()
        {
            if (!isLoaded) return;
            isLoaded = false;
            foreach (UIElement child in new List<UIElement>(TreeChildren))
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null) fe.RaiseUnloaded();
            }
            if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>A slot holding one child (content, header, title): the old child leaves, the new one joins.</summary>
        internal void ReplaceChild(object oldChild, object newChild)
        {
            UIElement old = oldChild as UIElement;
            if (old != null && old.logicalParent == this) SetParent(old, null);
            UIElement el = newChild as UIElement;
            if (el != null) SetParent(el, this);
        }

        internal static void SetParent(UIElement child, DependencyObject parent)
        {
            if (child == null) return;
            FrameworkElement fe = child as FrameworkElement;
            if (parent == null)
            {
                child.logicalParent = null;
                if (fe != null) fe.Detached();
            }
            else
            {
                child.logicalParent = parent;
                if (fe != null) fe.Attached();
            }
        }
    }
}

namespace System.Windows.Data
{
    /// <summary>A one-way binding from the element's DataContext (or a path of it) to one of its properties.</summary>
    public class Binding
    {
        public string Path { get; set; }
        internal FrameworkElement Target;
        internal System.Reflection.PropertyInfo Property;
        private INotifyPropertyChanged source;

        public Binding() { }
        public Binding(string path) { Path = path; }

        internal void Refresh()
        {
            object context = Target.DataContext;
            INotifyPropertyChanged notify = context as INotifyPropertyChanged;
            if (notify != source)
            {
                if (source != null) source.PropertyChanged -= SourceChanged;
                source = notify;
                if (source != null) source.PropertyChanged += SourceChanged;
            }
            object value = context;
            if (!string.IsNullOrEmpty(Path) && context != null)
            {
                // Path is read as a single property name, so a dotted path such as "Item.Name"
                // finds no property and binds null. Silverlight follows each step of the path.
                System.Reflection.PropertyInfo pi = context.GetType().GetProperty(Path);
                value = pi == null ? null : pi.GetValue(context, null);
            }
            Property.SetValue(Target, System.Windows.Markup.PhoneXamlReader.Convert(value, Property.PropertyType), null);
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(Path) || e.PropertyName == Path || string.IsNullOrEmpty(e.PropertyName))
            {
                // The target is updated later through the dispatcher, not during the
                // PropertyChanged call as in Silverlight, so code that reads the target right
                // after raising the event still sees the old value.
                Deployment.Current.Dispatcher.BeginInvoke(Refresh);
            }
        }
    }
}
