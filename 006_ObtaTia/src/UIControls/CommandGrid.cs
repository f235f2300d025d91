/*
 * A Grid that runs a bindable command with a bindable parameter when the grid or any child in it
 * is tapped. It also carries an IsBackground flag that defaults to false.
 */
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Controls;
using System.Windows.Input;
using Windows.UI.Xaml;

namespace ObtaTia.UIControls
{
    public class CommandGrid : Grid
    {
        public CommandGrid()
        {
            // Grid derives from Panel rather than Control, so it has no OnTapped to override and
            // the command is hooked through the Tapped event. Taps on children bubble up here
            // unless a child marks them handled.
            this.Tapped += myTapped;
        }

        public static DependencyProperty IsBackgroundProperty =
            DependencyProperty.Register("IsBackground", typeof(bool), typeof(CommandGrid), new PropertyMetadata(false));
        public bool IsBackground
        {
            get { return (bool)GetValue(CommandGrid.IsBackgroundProperty); }
            set { SetValue(CommandGrid.IsBackgroundProperty, value); }
        }

        private void myTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // A null Command makes the tap do nothing, and CanExecute is not consulted.
            if (this.Command != null)
                this.Command.Execute(this.CommandParameter);
        }

        public static DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandGrid), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandGrid.CommandProperty); }
            set { SetValue(CommandGrid.CommandProperty, value); }
        }

        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandGrid), null);
        public object CommandParameter
        {
            get { return GetValue(CommandGrid.CommandParameterProperty); }
            set { SetValue(CommandGrid.CommandParameterProperty, value); }
        }
    }
}
