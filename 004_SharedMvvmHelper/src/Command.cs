/*
 * Wraps an action as an ICommand whose enabled state is fixed when it is built. Execute goes
 * through DoExecute, which lets Executing handlers cancel before the action runs and raises
 * Executed only after the action returns.
 */
using System;
using System.Windows.Input;

namespace Shared.MvvmHelper
{
    /// <summary>
    /// An ICommand over an action: DoExecute raises Executing (which may cancel), runs the action
    /// with the parameter, then raises Executed.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> _action;
        private readonly bool _canExecute;

        /// <summary>
        /// The parameterless action is wrapped so that the command parameter is ignored.
        /// </summary>
        public Command(Action action, bool canExecute = true)
            : this(parameter => action(), canExecute)
        {
        }

        public Command(Action<object> action, bool canExecute = true)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public event CancelCommandEventHandler Executing;

        public event CommandEventHandler Executed;

        public bool CanExecute(object parameter)
        {
            // The value is set once in the constructor, and this class never raises
            // CanExecuteChanged.
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            DoExecute(parameter);
        }

        public void DoExecute(object param)
        {
            var args = new CancelCommandEventArgs { Parameter = param };
            Executing?.Invoke(this, args);
            // Any Executing handler that sets Cancel skips both the action and Executed.
            if (args.Cancel)
            {
                return;
            }
            _action(param);
            Executed?.Invoke(this, new CommandEventArgs { Parameter = param });
        }
    }
}
