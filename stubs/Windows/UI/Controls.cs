// Stand-in for Windows.UI.Xaml.Controls (and .Primitives): elements without rendering, and Frame navigation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Controls
{
    public enum ListViewSelectionMode { None, Single, Multiple }

    public class Control : FrameworkElement
    {
        /// <summary>
        /// These are never called in this stub, since it raises no input, unlike the platform,
        /// which calls them on taps and pointer moves.
        /// </summary>
        protected virtual void OnTapped(TappedRoutedEventArgs e) { }
        protected virtual void OnPointerEntered(PointerRoutedEventArgs e) { }
        protected virtual void OnPointerExited(PointerRoutedEventArgs e) { }
    }

    public class ContentControl : Control { public object Content { get; set; } }
    public class UserControl : Control { public UIElement Content { get; set; } }
    public class Panel : FrameworkElement { public IList<UIElement> Children { get; } = new List<UIElement>(); }
    public class StackPanel : Panel { }
    public class Border : FrameworkElement { public UIElement Child { get; set; } }
    public class Image : FrameworkElement { public ImageSource Source { get; set; } }
    public class TextBlock : FrameworkElement { public string Text { get; set; } }
    public class PivotItem : ContentControl { }
    public class Flyout : FlyoutBase { public UIElement Content { get; set; } }

    public class Grid : Panel
    {
        public static DependencyProperty RowSpanProperty { get; } = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
    }

    public class Button : ContentControl
    {
        /// <summary>
        /// Click is never raised and Command never executed in this stub, unlike the platform,
        /// where a tap does both.
        /// </summary>
        public event RoutedEventHandler Click;
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }

    public class ItemsControl : Control
    {
        readonly List<object> items = new List<object>();
        public object ItemsSource { get; set; }
        /// <summary>
        /// With ItemsSource set, this stub returns a new copy on each call, so changes to it are
        /// lost, unlike the platform, where Items reflects ItemsSource.
        /// </summary>
        public IList<object> Items => ItemsSource is IEnumerable e ? e.Cast<object>().ToList() : items;
    }

    public class ComboBox : ItemsControl { }
    public class ListView : ListViewBase { }
    public class GridView : ListViewBase { }

    public class ListViewBase : ItemsControl
    {
        public IList<object> SelectedItems { get; } = new List<object>();
        public ListViewSelectionMode SelectionMode { get; set; }
        public void SelectAll() { SelectedItems.Clear(); foreach (var i in Items) SelectedItems.Add(i); }
        public void ScrollIntoView(object item) { }
    }

    public class Page : UserControl
    {
        public Frame Frame { get; internal set; }
        public NavigationCacheMode NavigationCacheMode { get; set; }
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
    }

    public class Frame : ContentControl
    {
        readonly Dictionary<Type, Page> cache = new Dictionary<Type, Page>();
        readonly List<PageStackEntry> forward = new List<PageStackEntry>();
        object parameter;

        public IList<PageStackEntry> BackStack { get; } = new List<PageStackEntry>();
        public Type CurrentSourcePageType { get; private set; }
        public bool CanGoBack => BackStack.Count > 0;
        public bool CanGoForward => forward.Count > 0;
        public int BackStackDepth => BackStack.Count;

        public bool Navigate(Type sourcePageType) => Navigate(sourcePageType, null);
        public bool Navigate(Type sourcePageType, object parameter) => Go(sourcePageType, parameter, NavigationMode.New);
        public void GoBack() { if (CanGoBack) Go(BackStack[BackStack.Count - 1].SourcePageType, BackStack[BackStack.Count - 1].Parameter, NavigationMode.Back); }
        public void GoForward() { if (CanGoForward) Go(forward[forward.Count - 1].SourcePageType, forward[forward.Count - 1].Parameter, NavigationMode.Forward); }

        bool Go(Type type, object p, NavigationMode mode)
        {
            var old = Content as Page;
            if (old != null)
            {
                var c = new NavigatingCancelEventArgs { NavigationMode = mode, SourcePageType = type };
                old.OnNavigatingFrom(c);
                if (c.Cancel) return false;
            }
            var page = cache.TryGetValue(type, out var cached) && cached.NavigationCacheMode != NavigationCacheMode.Disabled ? cached : (Page)Activator.CreateInstance(type);
            var args = new NavigationEventArgs { Content = page, Parameter = p, NavigationMode = mode, SourcePageType = type };
            if (CurrentSourcePageType != null)
            {
                var entry = new PageStackEntry(CurrentSourcePageType, parameter);
                if (mode == NavigationMode.New) { BackStack.Add(entry); forward.Clear(); }
                else if (mode != NavigationMode.Refresh)
                {
                    var (from, to) = mode == NavigationMode.Back ? (BackStack, (IList<PageStackEntry>)forward) : (forward, BackStack);
                    from.RemoveAt(from.Count - 1);
                    to.Add(entry);
                }
            }
            if (old != null)
            {
                old.OnNavigatedFrom(args);
                if (old.NavigationCacheMode != NavigationCacheMode.Disabled) cache[old.GetType()] = old; else cache.Remove(old.GetType());
            }
            page.Frame = this;
            Content = page;
            CurrentSourcePageType = type;
            parameter = p;
            page.OnNavigatedTo(args);
            // Loaded and Unloaded run here at once, right after OnNavigatedTo, down the whole
            // tree; the platform raises Loaded later, once layout is done.
            if (old != page) { old?.RaiseLoaded(false); page.RaiseLoaded(true); }
            return true;
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public enum FlyoutPlacementMode { Top, Bottom, Left, Right, Full }

    public class FlyoutBase : DependencyObject
    {
        public static DependencyProperty AttachedFlyoutProperty { get; } = DependencyProperty.RegisterAttached("AttachedFlyout", typeof(FlyoutBase), typeof(FlyoutBase), null);
        public static FlyoutBase GetAttachedFlyout(FrameworkElement element) => (FlyoutBase)element.GetValue(AttachedFlyoutProperty);
        public FlyoutPlacementMode Placement { get; set; }
        public event EventHandler<object> Closed;
        /// <summary>
        /// ShowAt does nothing in this stub, unlike the platform, which opens the flyout; Closed
        /// comes only from Hide, even if ShowAt was never called.
        /// </summary>
        public void ShowAt(FrameworkElement placementTarget) { }
        public void Hide() => Closed?.Invoke(this, null);
    }
}
