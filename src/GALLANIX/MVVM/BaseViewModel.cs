using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GALLANIX.MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the property whose setter calls
    /// NotifyPropertyChanged.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string info = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
