/*
 * Runs a parameterless delegate as an ICommand and checks its guard again at execution time.
 */
using System;
using System.Windows.Input;

namespace ObtaTia.Common
{
    /// <summary>
    /// A command that runs a delegate, enabled while its canExecute delegate returns true.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // A null guard means the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            // Because the guard is checked again here, a disabled command does nothing even when
            // invoked directly; this class never raises CanExecuteChanged, so bound controls are
            // not told to query it again.
            if (CanExecute(parameter))
            {
                _execute();
            }
        }
    }
}
