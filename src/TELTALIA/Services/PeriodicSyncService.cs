using System;
using GALLANIX;
using GALLANIX.MVVM;
using SqliteExtensions.Synchronization;

namespace TELTALIA.Services
{
    /// <summary>
    /// The state of the user's synchronization, set when a synchronization ends; a change raises
    /// PropertyChanged so views showing it refresh. Once started, it asks the server at an interval
    /// whether another device has made changes (SynchronizationService.NewChanges reports them); it
    /// does not synchronize. Disposing the user's scope at log-out stops it.
    /// </summary>
    public class PeriodicSyncService : BaseViewModel, IDisposable
    {
        private const int CheckForServerChangesIntervalInMiliseconds = 60 * 1000;

        private readonly SynchronizationService _synchronizationService;
        private SynchronizationState _synchronizationState;
        private bool _started;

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

        public PeriodicSyncService(SynchronizationService synchronizationService)
        {
            _synchronizationService = synchronizationService;
        }

        /// <summary>
        /// Checks at once, then once an interval until disposed.
        /// </summary>
        public void Start()
        {
            _started = true;
            checkForServerChanges();
        }

        public void Dispose()
        {
            _started = false;
        }

        private void checkForServerChanges()
        {
            if (_started)
            {
                _synchronizationService.CheckForServerChanges();
                MainThreadTaskScheduler.ScheduleTask(checkForServerChanges, CheckForServerChangesIntervalInMiliseconds);
            }
        }
    }
}
