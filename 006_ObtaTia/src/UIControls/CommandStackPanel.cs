/*
 * A StackPanel that executes its bound command with its bound parameter when the panel or a child
 * inside it is tapped.
 */
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Controls;
using System.Windows.Input;
using Windows.UI.Xaml;

namespace ObtaTia.UIControls
{
    public class CommandStackPanel : StackPanel
    {
        public CommandStackPanel()
        {
            // StackPanel offers no OnTapped override, so the Tapped event is used. A tap a child
            // has already marked handled does not reach this handler.
            this.Tapped += myTapped;
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandStackPanel), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandStackPanel.CommandProperty); }
            set { SetValue(CommandStackPanel.CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandStackPanel), null);
        public object CommandParameter
        {
            get { return GetValue(CommandStackPanel.CommandParameterProperty); }
            set { SetValue(CommandStackPanel.CommandParameterProperty, value); }
        }

        private void myTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // A null Command makes the tap do nothing.
            if (this.Command != null)
                this.Command.Execute(this.CommandParameter);
        }
    }
}
