// Stand-in for the Windows Phone 7.1 SDK (Silverlight runtime): the controls and panels the app
// builds. Values are held and read back; children keep their parent so the tree can be walked.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public bool IsEnabled { get; set; }

        public Control() { FontSize = 20; IsEnabled = true; }

        protected virtual void OnMouseMove(MouseEventArgs e) { }
        protected virtual void OnManipulationStarted(ManipulationStartedEventArgs e) { }
        protected virtual void OnManipulationDelta(ManipulationDeltaEventArgs e) { }
        protected virtual void OnManipulationCompleted(ManipulationCompletedEventArgs e) { }

        internal override void RaiseMouseMove(MouseEventArgs e) { OnMouseMove(e); base.RaiseMouseMove(e); }
        internal override void RaiseManipulationStarted(ManipulationStartedEventArgs e) { OnManipulationStarted(e); base.RaiseManipulationStarted(e); }
        internal override void RaiseManipulationDelta(ManipulationDeltaEventArgs e) { OnManipulationDelta(e); base.RaiseManipulationDelta(e); }
        internal override void RaiseManipulationCompleted(ManipulationCompletedEventArgs e) { OnManipulationCompleted(e); base.RaiseManipulationCompleted(e); }
    }

    public class ContentControl : Control
    {
        private object content;
        public object Content
        {
            get { return content; }
            set
            {
                object old = content;
                content = value;
                ReplaceChild(old, value);
            }
        }

        internal override IEnumerable<UIElement> TreeChildren
        {
            get { UIElement el = content as UIElement; if (el != null) yield return el; }
        }
    }

    public class UserControl : ContentControl { }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A tap on the button.</summary>
        internal void RaiseClick()
        {
            // Click is raised even when IsEnabled is false, whereas on the phone a disabled button
            // takes no taps, so any such check has to be made by the caller.
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class ProgressBar : Control
    {
        public double Value { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public bool IsIndeterminate { get; set; }
        public ProgressBar() { Maximum = 100; }
    }

    public class UIElementCollection : IEnumerable<UIElement>
    {
        private readonly List<UIElement> items = new List<UIElement>();
        private readonly DependencyObject owner;
        internal UIElementCollection(DependencyObject owner) { this.owner = owner; }

        public int Count { get { return items.Count; } }
        public UIElement this[int index] { get { return items[index]; } }

        public void Add(UIElement element)
        {
            if (element.logicalParent != null && element.logicalParent != owner)
                throw new InvalidOperationException("Element is already the child of another element.");
            items.Add(element);
            FrameworkElement.SetParent(element, owner);
        }

        public void Insert(int index, UIElement element)
        {
            // Unlike Add, Insert makes no parent check, so an element already in another panel is
            // inserted anyway; Silverlight throws here as Add does.
            items.Insert(index, element);
            FrameworkElement.SetParent(element, owner);
        }

        public bool Remove(UIElement element)
        {
            bool removed = items.Remove(element);
            if (removed) FrameworkElement.SetParent(element, null);
            return removed;
        }

        public void RemoveAt(int index) { Remove(items[index]); }

        public void Clear()
        {
            List<UIElement> old = new List<UIElement>(items);
            items.Clear();
            foreach (UIElement e in old) FrameworkElement.SetParent(e, null);
        }

        public bool Contains(UIElement element) { return items.Contains(element); }
        public int IndexOf(UIElement element) { return items.IndexOf(element); }
        public IEnumerator<UIElement> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public UIElementCollection Children { get; private set; }
        public Panel() { Children = new UIElementCollection(this); }
        internal override IEnumerable<UIElement> TreeChildren { get { return Children; } }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
        public double MinHeight { get; set; }
        public RowDefinition() { Height = new GridLength(1, GridUnitType.Star); }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
        public ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star); }
    }

    public class RowDefinitionCollection : List<RowDefinition> { }
    public class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public RowDefinitionCollection RowDefinitions { get; private set; }
        public ColumnDefinitionCollection ColumnDefinitions { get; private set; }

        public Grid()
        {
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static int GetColumn(FrameworkElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static double GetLeft(UIElement element) { return Convert.ToDouble(element.GetValue(LeftProperty)); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
        public static double GetTop(UIElement element) { return Convert.ToDouble(element.GetValue(TopProperty)); }
    }

    public class TextBlock : FrameworkElement
    {
        private string text = "";
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public InlineCollection Inlines { get; private set; }

        public TextBlock()
        {
            FontSize = 20;
            Inlines = new InlineCollection(this);
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Inlines.ClearSilently();
            }
        }

        internal void AppendRun(Run run) { text += run.Text; }
    }

    public class TextBox : Control
    {
        private string text = "";
        public string Text { get { return text; } set { text = value ?? ""; } }
        public TextWrapping TextWrapping { get; set; }
        public bool AcceptsReturn { get; set; }
        public event RoutedEventHandler GotFocus;

        internal void RaiseGotFocus()
        {
            if (GotFocus != null) GotFocus(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class Border : FrameworkElement
    {
        private UIElement child;
        public Brush BorderBrush { get; set; }
        public Brush Background { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }

        public UIElement Child
        {
            get { return child; }
            set
            {
                UIElement old = child;
                child = value;
                ReplaceChild(old, value);
            }
        }

        internal override IEnumerable<UIElement> TreeChildren { get { if (child != null) yield return child; } }
    }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public double HorizontalOffset { get; private set; }
        public double VerticalOffset { get; private set; }

        /// <summary>Nothing is measured, so nothing scrolls: the content always fits.</summary>
        public double ScrollableHeight { get { return 0; } }
        public double ScrollableWidth { get { return 0; } }

        /// <summary>
        /// ScrollableWidth and ScrollableHeight are always 0, so both offsets are clamped to 0
        /// whatever is asked. For example, ScrollToVerticalOffset(300) leaves VerticalOffset at 0,
        /// where on the phone it would move once layout measures overflowing content.
        /// </summary>
        public void ScrollToHorizontalOffset(double offset) { HorizontalOffset = Math.Max(0, Math.Min(offset, ScrollableWidth)); }
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = Math.Max(0, Math.Min(offset, ScrollableHeight)); }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>The items of an ItemsControl; changes are passed to the control so it keeps its containers.</summary>
    public class ItemCollection : IList
    {
        private readonly List<object> items = new List<object>();
        private readonly ItemsControl owner;
        internal ItemCollection(ItemsControl owner) { this.owner = owner; }

        public int Count { get { return items.Count; } }
        public object this[int index] { get { return items[index]; } set { RemoveAt(index); Insert(index, value); } }
        public int Add(object value) { Insert(items.Count, value); return items.Count - 1; }

        public void Insert(int index, object value)
        {
            if (owner.ItemsSource != null && !owner.syncing) throw new InvalidOperationException("Operation not supported while ItemsSource is in use.");
            items.Insert(index, value);
            owner.ItemInserted(index, value);
        }

        public void RemoveAt(int index)
        {
            if (owner.ItemsSource != null && !owner.syncing) throw new InvalidOperationException("Operation not supported while ItemsSource is in use.");
            object old = items[index];
            items.RemoveAt(index);
            owner.ItemRemoved(index, old);
        }

        public void Remove(object value) { int i = items.IndexOf(value); if (i >= 0) RemoveAt(i); }

        public void Clear()
        {
            for (int i = items.Count - 1; i >= 0; i--) RemoveAt(i);
        }

        public bool Contains(object value) { return items.Contains(value); }
        public int IndexOf(object value) { return items.IndexOf(value); }
        public bool IsFixedSize { get { return false; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ItemContainerGenerator
    {
        private readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < owner.containers.Count ? owner.containers[index] : null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            return ContainerFromIndex(owner.Items.IndexOf(item));
        }
    }

    /// <summary>
    /// Shows its items, each in a container, in a panel inside a ScrollViewer (its template). Items
    /// come from Items or from ItemsSource, and an ItemTemplate builds each item's tree.
    /// </summary>
    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        internal bool syncing;
        internal readonly List<FrameworkElement> containers = new List<FrameworkElement>();
        internal readonly ScrollViewer templateRoot = new ScrollViewer();
        internal readonly StackPanel itemsHost = new StackPanel();

        public ItemCollection Items { get; private set; }
        public DataTemplate ItemTemplate { get; set; }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }

        public ItemsControl()
        {
            Items = new ItemCollection(this);
            ItemContainerGenerator = new ItemContainerGenerator(this);
            templateRoot.Content = itemsHost;
            SetParent(templateRoot, this);
        }

        internal override IEnumerable<UIElement> TreeChildren { get { yield return templateRoot; } }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                INotifyCollectionChanged old = itemsSource as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= SourceChanged;
                itemsSource = value;
                INotifyCollectionChanged now = value as INotifyCollectionChanged;
                if (now != null) now.CollectionChanged += SourceChanged;
                Resync();
            }
        }

        /// <summary>
        /// Any change the source reports, even a single added item, clears and refills Items
        /// through Resync, so every container is rebuilt. A ListBox's selection also drops to -1
        /// without SelectionChanged, because the removals run while syncing. Silverlight updates
        /// only the changed items and keeps the selection on an add.
        /// </summary>
        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) { Resync(); }

        private void Resync()
        {
            syncing = true;
            try
            {
                Items.Clear();
                if (itemsSource != null)
                {
                    foreach (object o in itemsSource) Items.Add(o);
                }
            }
            finally { syncing = false; }
        }

        internal virtual FrameworkElement CreateContainer(object item)
        {
            if (item is FrameworkElement) return (FrameworkElement)item;
            ContentPresenter cp = new ContentPresenter();
            Fill(cp, item);
            return cp;
        }

        internal virtual void ItemInserted(int index, object item)
        {
            FrameworkElement container = CreateContainer(item);
            containers.Insert(index, container);
            itemsHost.Children.Insert(index, container);
        }

        internal virtual void ItemRemoved(int index, object item)
        {
            FrameworkElement container = containers[index];
            containers.RemoveAt(index);
            itemsHost.Children.Remove(container);
            ContentControl cc = container as ContentControl;
            if (cc != null && cc != item) cc.Content = null;
        }

        /// <summary>Fills an item's container: the item itself if it is an element, else its template's tree.</summary>
        internal void Fill(ContentControl container, object item)
        {
            if (item is UIElement)
            {
                container.Content = item;
            }
            else
            {
                container.DataContext = item;
                container.Content = ItemTemplate == null ? item : ItemTemplate.LoadContent();
            }
        }
    }

    public class ContentPresenter : ContentControl { }

    public class ListBoxItem : ContentControl
    {
        /// <summary>
        /// IsSelected can only be set by ListBox's SelectionMarked here; in Silverlight it is
        /// public and setting it selects the item.
        /// </summary>
        public bool IsSelected { get; internal set; }
    }

    public class ListBox : Selector
    {
        internal override FrameworkElement CreateContainer(object item)
        {
            ListBoxItem container = item as ListBoxItem;
            if (container != null) return container;
            container = new ListBoxItem();
            Fill(container, item);
            return container;
        }

        internal override void SelectionMarked(int oldIndex, int newIndex)
        {
            if (oldIndex >= 0 && oldIndex < containers.Count) ((ListBoxItem)containers[oldIndex]).IsSelected = false;
            if (newIndex >= 0 && newIndex < containers.Count) ((ListBoxItem)containers[newIndex]).IsSelected = true;
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value, true); }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
            set { SelectedIndex = Items.IndexOf(value); }
        }

        internal void Select(int index, bool raise)
        {
            if (index < -1 || index >= Items.Count) throw new ArgumentOutOfRangeException("value");
            if (index == selectedIndex) return;
            object old = SelectedItem;
            int oldIndex = selectedIndex;
            selectedIndex = index;
            SelectionMarked(oldIndex, index);
            if (raise) RaiseSelectionChanged(old);
        }

        internal void RaiseSelectionChanged(object old)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs(
                    old == null ? new object[0] : new[] { old },
                    SelectedItem == null ? new object[0] : new[] { SelectedItem }) { OriginalSource = this });
            }
        }

        internal virtual void SelectionMarked(int oldIndex, int newIndex) { }

        internal override void ItemRemoved(int index, object item)
        {
            base.ItemRemoved(index, item);
            if (index == selectedIndex)
            {
                selectedIndex = -1;
                if (!syncing) RaiseSelectionChanged(item);
            }
            else if (index < selectedIndex)
            {
                selectedIndex--;
            }
        }
    }

    public class Popup : FrameworkElement
    {
        private static readonly List<Popup> open = new List<Popup>();
        private UIElement child;
        private bool isOpen;

        /// <summary>The popups open now, oldest first.</summary>
        public static IList<Popup> OpenPopups { get { lock (open) return open.ToArray(); } }

        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }

        public UIElement Child
        {
            get { return child; }
            set
            {
                UIElement old = child;
                child = value;
                ReplaceChild(old, value);
            }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (value == isOpen) return;
                isOpen = value;
                lock (open)
                {
                    if (value) open.Add(this); else open.Remove(this);
                }
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null)
                {
                    if (value) fe.Attached(); else fe.Detached();
                }
            }
        }

        internal override double ScreenSize(bool width) { return width ? 480 : 800; }
        internal override IEnumerable<UIElement> TreeChildren { get { if (child != null) yield return child; } }

        /// <summary>Closes every popup (a new phone session).</summary>
        public static void CloseAll()
        {
            foreach (Popup p in OpenPopups) p.IsOpen = false;
        }
    }
}
