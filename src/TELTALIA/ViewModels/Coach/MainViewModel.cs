/*
 * Keeps two flags for the shell and takes a newsletter decision each time the view is entered.
 * NavigateTo reads the unsynchronized state and subscribes to two SynchronizationService events.
 * It also starts an asynchronous message query and a newsletter query, and their callbacks set
 * flags or request navigation later. NavigateFrom removes both subscriptions, so each NavigateTo
 * must be paired with it.
 */
using System;
using System.Linq;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using SqliteExtensions.Synchronization;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// The shell of the signed-in user (Coach and Mobile main views): whether there are changes
    /// not yet synchronized, whether new messages came in, and, for a user whose newsletter
    /// consent the server does not know, the request to open the newsletter window.
    /// </summary>
    public class MainViewModel : BaseViewModel, INavigationAware
    {
        private readonly SynchronizationService _synchronizationService;
        private readonly IShareService _shareService;
        private readonly IRecievedFileRepository _recievedFileRepository;
        private readonly UtilityService _utilityService;

        private bool _hasDataChanges;
        /// <summary>
        /// Only ever set to true here; nothing in this class clears it.
        /// </summary>
        private bool _hasNewMessage;

        public IUserSettings UserSettings { get; private set; }

        public bool HasDataChanges
        {
            get { return _hasDataChanges; }
            set
            {
                _hasDataChanges = value;
                NotifyPropertyChanged(nameof(HasDataChanges));
            }
        }

        public bool HasNewMessage
        {
            get { return _hasNewMessage; }
            set
            {
                _hasNewMessage = value;
                NotifyPropertyChanged(nameof(HasNewMessage));
            }
        }

        public MainViewModel(IUserSettings userSettings, SynchronizationService synchronizationService, IShareService shareService,
            IRecievedFileRepository recievedFileRepository, UtilityService utilityService)
        {
            UserSettings = userSettings;
            _synchronizationService = synchronizationService;
            _shareService = shareService;
            _recievedFileRepository = recievedFileRepository;
            _utilityService = utilityService;
        }

        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            // The flag is read once on entry because the event handlers below only report later
            // changes.
            HasDataChanges = _synchronizationService.HasUnsynchronizedChanges();
            _synchronizationService.NewChanges += onDataChanges;
            _synchronizationService.SynchronizationCompleted += onSynchronizationCompleted;

            // Only messages newer than the last one stored here count as new.
            _shareService.GetRecievedMessages(UserSettings.UserId, _recievedFileRepository.GetLastRecieved().NullOrServerFileId(),
                files =>
                {
                    if (files.Any())
                    {
                        // An empty result leaves the flag as it was, so a true value is never
                        // lowered by a later query.
                        HasNewMessage = true;
                    }
                }, null);

            // Consent that reached the server is not asked again; otherwise the server's answer
            // decides whether the newsletter window opens.
            if (UserSettings.NewsletterConfirmationState != NewsletterConfirmationState.Submitted)
            {
                // The error callback does nothing, so the state stays unsubmitted and the server
                // is asked again the next time the view is entered.
                _utilityService.HasUserAgreedToReceiveNewsletters(agreed =>
                {
                    if (agreed)
                    {
                        // Saving the submitted state skips this server query on later entries.
                        UserSettings.NewsletterConfirmationState = NewsletterConfirmationState.Submitted;
                        UserSettings.Save();
                    }
                    else
                    {
                        // A user who has not agreed gets the consent window on every entry until
                        // the state becomes Submitted.
                        requestNavigation("NewsletterConfirmationView", null);
                    }
                }, (code, message) => { });
            }
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Leaving is never held back; the callback is invoked at once.
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            // Unsubscribing here stops the service from updating a view model that is no longer
            // shown.
            _synchronizationService.NewChanges -= onDataChanges;
            _synchronizationService.SynchronizationCompleted -= onSynchronizationCompleted;
            navigationEnded();
        }

        private void onDataChanges(ChangesSource changesSource)
        {
            // The change source is ignored; the flag is taken again from the service, the same way
            // as after a completed synchronization.
            HasDataChanges = _synchronizationService.HasUnsynchronizedChanges();
        }

        private void onSynchronizationCompleted(SynchronizationResults results)
        {
            HasDataChanges = _synchronizationService.HasUnsynchronizedChanges();
        }
    }
}
