// Stand-in for the Blend SDK ActionCommand (Microsoft.Expression.Interactions, not served by any registry): an always executable ICommand.
using System;
using System.Windows.Input;

namespace Microsoft.Expression.Interactivity.Core
{
    public class ActionCommand : ICommand
    {
        private readonly Action _action;

        public ActionCommand(Action action)
        {
            _action = action;
        }

        // Never raised: the command is always executable.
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
