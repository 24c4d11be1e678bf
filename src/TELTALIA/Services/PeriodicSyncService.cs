using GALLANIX.MVVM;

namespace TELTALIA.Services
{
    /// <summary>
    /// The state of the user's synchronization, set when a synchronization ends; a change raises
    /// PropertyChanged so views showing it refresh.
    /// </summary>
    public class PeriodicSyncService : BaseViewModel
    {
        private SynchronizationState _synchronizationState;

        public SynchronizationState SynchronizationState
        {
            get
            {
                return _synchronizationState;
            }
            set
            {
                _synchronizationState = value;
                NotifyPropertyChanged(nameof(SynchronizationState));
            }
        }
    }
}
