/*
 * A tappable user control whose visuals load from its XAML in the constructor and whose tap runs a
 * bindable command with a bindable parameter.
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
    public sealed partial class AllUserDisplayButton : UserControl
    {
        public AllUserDisplayButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Registered with no metadata, so Command and CommandParameter stay null until they are
        /// set or bound.
        /// </summary>
        public static DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(AllUserDisplayButton), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(AllUserDisplayButton.CommandProperty); }
            set { SetValue(AllUserDisplayButton.CommandProperty, value); }
        }

        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(AllUserDisplayButton), null);
        public object CommandParameter
        {
            get { return GetValue(AllUserDisplayButton.CommandParameterProperty); }
            set { SetValue(AllUserDisplayButton.CommandParameterProperty, value); }
        }

        protected override void OnTapped(Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            base.OnTapped(e);

            // base.OnTapped runs first. After that, only a null Command is skipped, and CanExecute
            // is not consulted before Execute.
            if (this.Command != null)
                this.Command.Execute(this.CommandParameter);
        }
    }
}
