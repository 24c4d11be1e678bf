using System;
using System.ComponentModel;
using System.Windows.Input;

namespace GALLANIX.MVVM
{
    /// <summary>
    /// A command whose CanExecute asks the given predicate. CanExecuteChanged is raised by
    /// UpdateCanExecute and whenever one of the observed objects (usually the owning view model)
    /// raises PropertyChanged.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute, params INotifyPropertyChanged[] observed)
        {
            _execute = execute;
            _canExecute = canExecute;
            foreach (var source in observed)
            {
                source.PropertyChanged += (sender, args) => UpdateCanExecute();
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void UpdateCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
