/*
 * Adapts a parameterless action to ICommand; the command parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace elrirelViewModelHelper
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _action;

        public DelegateCommand(Action action)
        {
            // A null action is accepted here and only fails when Execute calls it.
            _action = action;
        }

        // The command can always run, so this never changes.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _action();
        }
    }
}
