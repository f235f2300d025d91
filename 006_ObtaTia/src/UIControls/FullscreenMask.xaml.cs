/*
 * A full-screen overlay user control whose visibility, optional loading image and optional text
 * are set through dependency properties. The constructor makes the control the data context of its
 * layout root, so the XAML inside reads these properties through bindings. The control itself
 * keeps its inherited context for bindings placed on it.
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
    public sealed partial class FullscreenMask : UserControl
    {
        public FullscreenMask()
        {
            this.InitializeComponent();
            this.LayoutRoot.DataContext = this;
        }

        /// <summary>
        /// Visible by default, so a newly placed mask starts shown until a caller collapses it.
        /// </summary>
        public static DependencyProperty FullscreenMaskVisibilityProperty =
            DependencyProperty.Register("FullscreenMaskVisibility", typeof(Visibility), typeof(FullscreenMask), new PropertyMetadata(Visibility.Visible));
        public Visibility FullscreenMaskVisibility
        {
            get { return (Visibility)GetValue(FullscreenMask.FullscreenMaskVisibilityProperty); }
            set { SetValue(FullscreenMask.FullscreenMaskVisibilityProperty, value); }
        }

        /// <summary>
        /// ShowLoadingImage and ShowText both start false, so neither extra is requested until a
        /// caller turns it on.
        /// </summary>
        public static DependencyProperty ShowLoadingImageProperty =
            DependencyProperty.Register("ShowLoadingImage", typeof(bool), typeof(FullscreenMask), new PropertyMetadata(false));
        public bool ShowLoadingImage
        {
            get { return (bool)GetValue(FullscreenMask.ShowLoadingImageProperty); }
            set { SetValue(FullscreenMask.ShowLoadingImageProperty, value); }
        }

        public static DependencyProperty ShowTextProperty =
            DependencyProperty.Register("ShowText", typeof(bool), typeof(FullscreenMask), new PropertyMetadata(false));
        public bool ShowText
        {
            get { return (bool)GetValue(FullscreenMask.ShowTextProperty); }
            set { SetValue(FullscreenMask.ShowTextProperty, value); }
        }

        /// <summary>
        /// Text defaults to the control's own name as a placeholder.
        /// </summary>
        public static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(FullscreenMask), new PropertyMetadata("FullscreenMask"));
        public string Text
        {
            get { return (string)GetValue(FullscreenMask.TextProperty); }
            set { SetValue(FullscreenMask.TextProperty, value); }
        }
    }
}
