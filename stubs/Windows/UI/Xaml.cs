// Stand-in for Windows.UI.Xaml's object model (dependency properties, elements, window), Data, Input and Navigation.
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    public enum Visibility { Visible, Collapsed }
    public enum TextAlignment { Center, Left, Right, Justify }

    public struct CornerRadius
    {
        public double TopLeft, TopRight, BottomRight, BottomLeft;
        public CornerRadius(double uniformRadius) { TopLeft = TopRight = BottomRight = BottomLeft = uniformRadius; }
    }

    public struct Duration
    {
        public TimeSpan TimeSpan;
        public static implicit operator Duration(TimeSpan timeSpan) => new Duration { TimeSpan = timeSpan };
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        internal readonly object Default;
        internal readonly PropertyChangedCallback Changed;
        public PropertyMetadata(object defaultValue) { Default = defaultValue; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { Default = defaultValue; Changed = propertyChangedCallback; }
    }

    public sealed class DependencyPropertyChangedEventArgs
    {
        public DependencyProperty Property { get; internal set; }
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public sealed class DependencyProperty
    {
        internal Type Type;
        internal object Default;
        internal PropertyChangedCallback Changed;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) => new DependencyProperty
        {
            Type = propertyType,
            Default = typeMetadata != null ? typeMetadata.Default : propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null,
            Changed = typeMetadata?.Changed
        };

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata) => Register(name, propertyType, ownerType, defaultMetadata);
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public CoreDispatcher Dispatcher => CoreDispatcher.Main;

        public object GetValue(DependencyProperty dp) => values.TryGetValue(dp, out var v) ? v : dp.Default;

        /// <summary>
        /// This stub does not check the value against the registered type, unlike the platform,
        /// which rejects a value of the wrong type.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            values[dp] = value;
            if (dp.Changed != null && !Equals(old, value))
                dp.Changed(this, new DependencyPropertyChangedEventArgs { Property = dp, OldValue = old, NewValue = value });
        }
    }

    public class RoutedEventArgs { public object OriginalSource { get; set; } }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        /// <summary>
        /// Tapped is never raised in this stub, unlike the platform, which raises it when the
        /// element is tapped.
        /// </summary>
        public event Input.TappedEventHandler Tapped;
    }

    public class FrameworkElement : UIElement
    {
        internal ResourceDictionary resources;
        public string Name { get; set; }
        public object DataContext { get; set; }
        public object Tag { get; set; }
        public ResourceDictionary Resources { get => resources ??= new ResourceDictionary(); set => resources = value; }
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        internal void RaiseLoaded(bool loaded)
        {
            (loaded ? Loaded : Unloaded)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            foreach (var c in VisualTreeHelper.Children(this))
                (c as FrameworkElement)?.RaiseLoaded(loaded);
        }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class DataTemplate : DependencyObject { }

    public sealed class Window
    {
        public static Window Current { get; } = new Window();
        /// <summary>
        /// This stub gives a fixed size of 480 by 800, unlike the platform, which gives the
        /// window's real bounds.
        /// </summary>
        public Rect Bounds => new Rect(0, 0, 480, 800);
        public UIElement Content { get; set; }
        public CoreDispatcher Dispatcher => CoreDispatcher.Main;
        /// <summary>
        /// Activate does nothing in this stub, unlike the platform, which shows the window and
        /// gives it focus.
        /// </summary>
        public void Activate() { }
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);
        object ConvertBack(object value, Type targetType, object parameter, string language);
    }
}

namespace Windows.UI.Xaml.Input
{
    public sealed class TappedRoutedEventArgs : RoutedEventArgs { }
    public sealed class PointerRoutedEventArgs : RoutedEventArgs { }
    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);
}

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh }
    public enum NavigationCacheMode { Disabled, Required, Enabled }

    public sealed class NavigationEventArgs
    {
        public object Content { get; internal set; }
        public object Parameter { get; internal set; }
        public NavigationMode NavigationMode { get; internal set; }
        public Type SourcePageType { get; internal set; }
    }

    public sealed class NavigatingCancelEventArgs
    {
        public bool Cancel { get; set; }
        public NavigationMode NavigationMode { get; internal set; }
        public Type SourcePageType { get; internal set; }
    }

    public sealed class PageStackEntry
    {
        public PageStackEntry(Type sourcePageType, object parameter) { SourcePageType = sourcePageType; Parameter = parameter; }
        public Type SourcePageType { get; }
        public object Parameter { get; }
    }
}
