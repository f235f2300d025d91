/*
 * A user control that exposes an image source and two Visibility-typed flags to its XAML through
 * bindings on itself.
 */
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.UIControls
{
    public sealed partial class LabelItem : UserControl
    {
        public LabelItem()
        {
            this.InitializeComponent();
            // The other controls set only LayoutRoot, but this sets the control's own DataContext.
            // A binding a parent places on a LabelItem attribute therefore resolves against the
            // LabelItem, not the parent's data, unless it names an explicit source.
            this.DataContext = this;
        }

        public static DependencyProperty IsEnabledVisibilityProperty =
            DependencyProperty.Register("IsEnabledVisibility", typeof(Visibility), typeof(LabelItem), new PropertyMetadata(Visibility.Collapsed));
        public Visibility IsEnabledVisibility
        {
            get { return (Visibility)GetValue(LabelItem.IsEnabledVisibilityProperty); }
            set { SetValue(LabelItem.IsEnabledVisibilityProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so Source is null until it is set.
        /// </summary>
        public static DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(LabelItem), null);
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(LabelItem.SourceProperty); }
            set { SetValue(LabelItem.SourceProperty, value); }
        }

        /// <summary>
        /// IsHighlight is typed as Visibility, not bool, and starts Collapsed, so callers pass
        /// Visible or Collapsed directly.
        /// </summary>
        public static DependencyProperty IsHighlightProperty =
            DependencyProperty.Register("IsHighlight", typeof(Visibility), typeof(LabelItem), new PropertyMetadata(Visibility.Collapsed));
        public Visibility IsHighlight
        {
            get { return (Visibility)GetValue(LabelItem.IsHighlightProperty); }
            set { SetValue(LabelItem.IsHighlightProperty, value); }
        }
    }
}
