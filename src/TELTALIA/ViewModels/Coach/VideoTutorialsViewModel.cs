/*
 * Loads the list of video tutorials from UtilityService each time the screen is entered. It
 * exposes the loading flag, the list, an error message and the selected tutorial for binding, and
 * PlaySelectedVideoCommand is enabled only while a tutorial is selected.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace TELTALIA.ViewModels.Coach
{
    public class VideoTutorialsViewModel : BaseViewModel, INavigationAware
    {
        IUserSettings _userSettings;
        DataAccess.UtilityService _utilityService;

        private bool _fetchingTutorials;
        /// <summary>
        /// Not cleared when the screen is entered again, so an earlier error stays until a later
        /// error replaces it.
        /// </summary>
        private string _serverErrorMessage;
        private ObservableCollection<VideoTutorial> _tutorials;
        private VideoTutorial _selectedTutorial;
        Action<string, object[]> _navigateAway;

        public bool FetchingTutorials
        {
            get { return _fetchingTutorials; }
            set { _fetchingTutorials = value; NotifyPropertyChanged(nameof(FetchingTutorials)); }
        }
        public string ServerErrorMessage
        {
            get { return _serverErrorMessage; }
            set { _serverErrorMessage = value; NotifyPropertyChanged(nameof(ServerErrorMessage)); }
        }
        public ObservableCollection<VideoTutorial> Tutorials
        {
            get { return _tutorials; }
            set { _tutorials = value; NotifyPropertyChanged(nameof(Tutorials)); }
        }
        public VideoTutorial SelectedTutorial
        {
            get { return _selectedTutorial; }
            set { _selectedTutorial = value; NotifyPropertyChanged(nameof(SelectedTutorial)); }
        }
           
        public ICommand PlaySelectedVideoCommand { get; private set; }

        public VideoTutorialsViewModel(IUserSettings userSettings, DataAccess.UtilityService utilityService)
        {
            _userSettings = userSettings;
            _utilityService = utilityService;
            PlaySelectedVideoCommand = new RelayCommand(execute_PlaySelectedVideo, canExecute_PlaySelectedVideo, this);
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            // FetchingTutorials stays true until either callback clears it. On success the list is
            // replaced with a new collection; on failure the server's message text is shown as it
            // is and the previous list is kept.
            FetchingTutorials = true;
            _utilityService.GetVideoTutorials(
                tutorials =>
                {
                    FetchingTutorials = false;
                    Tutorials = new ObservableCollection<VideoTutorial>(tutorials);
                },
                (errorCode, message) =>
                {
                    FetchingTutorials = false;
                    ServerErrorMessage = message;                    
                }
                );
            // The navigation callback is stored in _navigateAway after the request has been
            // started.
            _navigateAway = navigateAway;            
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {          
            // Both navigation callbacks run immediately, so nothing here delays leaving the
            // screen.
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {          
            navigationEnded();
        }

        private void execute_PlaySelectedVideo(object o)
        {
          
        }

        /// <summary>
        /// True only while SelectedTutorial is set; null disables the play command.
        /// </summary>
        private bool canExecute_PlaySelectedVideo(object o)
        {
            if (SelectedTutorial != null) return true;
            return false;
        }
    }

}
