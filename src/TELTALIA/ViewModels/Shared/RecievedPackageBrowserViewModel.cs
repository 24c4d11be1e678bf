/*
 * Loads the downloaded received packages on every arrival. The package the user picks opens in the
 * package details view, passed as the only navigation argument.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Shared
{
    /// <summary>
    /// Lists the packages other users sent that were downloaded, newest first; one opens read-only
    /// in the package details.
    /// </summary>
    public class RecievedPackageBrowserViewModel : BaseViewModel, INavigationAware
    {
        private readonly IRecievedFileRepository _recievedFileRepository;
        /// <summary>
        /// Starts empty, so bindings have a list before the first NavigateTo.
        /// </summary>
        private ObservableCollection<RecievedFile> _recievedFiles = new ObservableCollection<RecievedFile>();
        private Action<string, object[]> _navigationRequest;

        public ObservableCollection<RecievedFile> RecievedFiles
        {
            get { return _recievedFiles; }
            set { _recievedFiles = value; NotifyPropertyChanged(nameof(RecievedFiles)); }
        }

        public ICommand ShowPackageDetailsCommand { get; }

        public RecievedPackageBrowserViewModel(IRecievedFileRepository recievedFileRepository)
        {
            _recievedFileRepository = recievedFileRepository;
            ShowPackageDetailsCommand = new BaseCommand(execute_ShowPackageDetails);
        }

        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            _navigationRequest = requestNavigation;
            // Read again on each arrival, so packages downloaded since the last visit appear; the
            // repository sets the order.
            RecievedFiles = new ObservableCollection<RecievedFile>(_recievedFileRepository.GetAllDownloadedPackageBySentTime());
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Leaving is never held back: the callback runs at once.
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        private void execute_ShowPackageDetails(object o)
        {
            // The command argument is cast with as, so anything other than a RecievedFile is
            // passed on as null.
            _navigationRequest("PackageDetails", new object[] { o as RecievedFile });
        }
    }
}
