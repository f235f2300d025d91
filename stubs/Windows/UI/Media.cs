// Stand-in for Windows.UI.Xaml.Media (brushes, images, the visual tree) and .Animation (storyboards that only keep time).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;

namespace Windows.UI.Xaml.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class ImageSource : DependencyObject { }
    public class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference) => Children(reference).Count;
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) => Children(reference)[childIndex];

        internal static List<DependencyObject> Children(DependencyObject o)
        {
            // This stub walks only logical content: items, content and children that are
            // themselves UIElements, not the template parts of the platform's visual tree.
            var c = o switch
            {
                Panel p => p.Children,
                ItemsControl i => i.Items,
                ContentControl c1 => new[] { c1.Content },
                UserControl u => new[] { u.Content },
                Border b => new[] { b.Child },
                _ => Enumerable.Empty<object>()
            };
            return c.OfType<UIElement>().ToList<DependencyObject>();
        }
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace Windows.UI.Xaml.Media.Animation
{
    public class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal string Property;
        public Duration Duration { get; set; }
        public event EventHandler<object> Completed;
        internal void OnCompleted() => Completed?.Invoke(this, null);
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public sealed class Storyboard : Timeline
    {
        int run;
        public IList<Timeline> Children { get; } = new List<Timeline>();
        public static void SetTarget(Timeline timeline, DependencyObject target) => timeline.Target = target;
        public static void SetTargetProperty(Timeline element, string path) => element.Property = path;
        public void Stop() => run++;

        /// <summary>
        /// Nothing moves over time in this stub: after the longest Duration it sets each To value
        /// in one step, then raises Completed; Stop only cancels that step, unlike the platform,
        /// which animates gradually and restores values on Stop.
        /// </summary>
        public void Begin()
        {
            var r = ++run;
            var time = Children.Select(c => c.Duration.TimeSpan).Append(Duration.TimeSpan).Max();
            Task.Delay(time).ContinueWith(_ => Dispatcher.RunAsync(0, () =>
            {
                if (r != run) return;
                foreach (var a in Children.OfType<DoubleAnimation>())
                    if (a.To != null && a.Property != null)
                        a.Target?.GetType().GetProperty(a.Property.Trim('(', ')').Split('.').Last())?.SetValue(a.Target, a.To.Value);
                OnCompleted();
            }));
        }
    }
}
