using System;
using System.Windows.Input;

namespace GALLANIX.MVVM
{
    /// <summary>
    /// A command that can always execute; Execute hands its parameter to the given action.
    /// </summary>
    public class BaseCommand : ICommand
    {
        private readonly Action<object> _execute;

        public BaseCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Never raised, since CanExecute does not change.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
