/*
 * A button user control with a hover highlight. Dependency properties supply its text, alignment,
 * background brush or image, corner radius, next-step icon and mask settings, and a tap runs a
 * bindable command. The constructor points the inner layout root at the control itself so the
 * XAML's bindings read these properties. Pointer enter and exit toggle a mask border, and tapping
 * calls Execute on Command with CommandParameter when a command is set.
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
using System.Windows.Input;
using Windows.UI;

namespace ObtaTia.UIControls
{
    public sealed partial class ColorfulButton : UserControl
    {
        public ColorfulButton()
        {
            this.InitializeComponent();
            // Only LayoutRoot gets this control as DataContext. The control's own DataContext
            // stays inherited from its parent, so bindings a page places on Command or Text still
            // resolve against the page's data.
            this.LayoutRoot.DataContext = this;
        }

        public static DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ColorfulButton), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(ColorfulButton.CommandProperty); }
            set { SetValue(ColorfulButton.CommandProperty, value); }
        }

        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ColorfulButton), null);
        public object CommandParameter
        {
            get { return GetValue(ColorfulButton.CommandParameterProperty); }
            set { SetValue(ColorfulButton.CommandParameterProperty, value); }
        }

        /// <summary>
        /// The default image is created once, when the type initialises. That single BitmapImage
        /// object is the default for every instance that does not set its own image.
        /// </summary>
        public static DependencyProperty NextStepIconImageProperty =
            DependencyProperty.Register("NextStepIconImage", typeof(ImageSource), typeof(ColorfulButton), new PropertyMetadata(new Windows.UI.Xaml.Media.Imaging.BitmapImage(new System.Uri("ms-appx:///Images/user_control_has_next_step.png"))));
        public ImageSource NextStepIconImage
        {
            get { return (ImageSource)GetValue(ColorfulButton.NextStepIconImageProperty); }
            set { SetValue(ColorfulButton.NextStepIconImageProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so BackgroundImage is null unless it is set.
        /// </summary>
        public static DependencyProperty BackgroundImageProperty =
            DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(ColorfulButton), null);
        public ImageSource BackgroundImage
        {
            get { return (ImageSource)GetValue(ColorfulButton.BackgroundImageProperty); }
            set { SetValue(ColorfulButton.BackgroundImageProperty, value); }
        }


        public static DependencyProperty BackgroundImageStretchProperty =
            DependencyProperty.Register("BackgroundImageStretch", typeof(Stretch), typeof(ColorfulButton), null);
        public Stretch BackgroundImageStretch
        {
            get { return (Stretch)GetValue(ColorfulButton.BackgroundImageStretchProperty); }
            set { SetValue(ColorfulButton.BackgroundImageStretchProperty, value); }
        }

        /// <summary>
        /// The corner radius defaults to 0 on all four corners.
        /// </summary>
        public static DependencyProperty BackgroundCornerRadiusProperty =
            DependencyProperty.Register("BackgroundCornerRadius", typeof(CornerRadius), typeof(ColorfulButton), new PropertyMetadata(new CornerRadius(0)));        
        public CornerRadius BackgroundCornerRadius
        {
            get { return (CornerRadius)GetValue(ColorfulButton.BackgroundCornerRadiusProperty); }
            set { SetValue(ColorfulButton.BackgroundCornerRadiusProperty, value); }
        }

        /// <summary>
        /// The default brush is read from the application's resources under PhoneAccentBrush once,
        /// at type initialisation. A later change to that resource does not alter the default
        /// already stored.
        /// </summary>
        public static DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(ColorfulButton), new PropertyMetadata((Brush)(Application.Current.Resources["PhoneAccentBrush"])));
        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(ColorfulButton.BackgroundBrushProperty); }
            set { SetValue(ColorfulButton.BackgroundBrushProperty, value); }
        }

        public static DependencyProperty MaskBrushProperty =
            DependencyProperty.Register("MaskBrush", typeof(Brush), typeof(ColorfulButton), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public Brush MaskBrush
        {
            get { return (Brush)GetValue(ColorfulButton.MaskBrushProperty); }
            set { SetValue(ColorfulButton.MaskBrushProperty, value); }
        }

        public static DependencyProperty MaskOpacityProperty =
            DependencyProperty.Register("MaskOpacity", typeof(double), typeof(ColorfulButton), new PropertyMetadata(0.35));
        public double MaskOpacity
        {
            get { return (double)GetValue(ColorfulButton.MaskOpacityProperty); }
            set { SetValue(ColorfulButton.MaskOpacityProperty, value); }
        }

        /// <summary>
        /// The text is centred unless TextAlignment is set.
        /// </summary>
        public static DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(ColorfulButton), new PropertyMetadata(TextAlignment.Center));
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(ColorfulButton.TextAlignmentProperty); }
            set { SetValue(ColorfulButton.TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Text defaults to the literal control name as a placeholder until it is set or bound.
        /// </summary>
        public static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ColorfulButton), new PropertyMetadata("ColorfulButton"));
        public string Text
        {
            get { return (string)GetValue(ColorfulButton.TextProperty); }
            set { SetValue(ColorfulButton.TextProperty, value); }
        }


        /// <summary>
        /// Collapsed by default, so the next-step icon stays hidden unless a caller sets it to
        /// Visible.
        /// </summary>
        public static DependencyProperty NextStepIconVisibilityProperty =
            DependencyProperty.Register("NextStepIconVisibility", typeof(Visibility), typeof(ColorfulButton), new PropertyMetadata(Visibility.Collapsed));
        public Visibility NextStepIconVisibility
        {
            get { return (Visibility)GetValue(ColorfulButton.NextStepIconVisibilityProperty); }
            set { SetValue(ColorfulButton.NextStepIconVisibilityProperty, value); }
        }

        /// <summary>
        /// Together with the exit override below, this keeps MaskBorder visible only between a
        /// pointer entering and leaving the control. Base handling runs first in both.
        /// </summary>
        protected override void OnPointerEntered(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerEntered(e);
            this.MaskBorder.Visibility = Windows.UI.Xaml.Visibility.Visible;
        }

        protected override void OnPointerExited(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerExited(e);
            this.MaskBorder.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
        }

        /// <summary>
        /// Only a null Command is skipped, and CanExecute is not checked before Execute.
        /// </summary>
        protected override void OnTapped(Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            base.OnTapped(e);

            if (this.Command != null)
                this.Command.Execute(this.CommandParameter);
        }
    }
}
