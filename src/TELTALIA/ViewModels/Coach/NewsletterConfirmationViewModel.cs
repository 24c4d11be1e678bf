/*
 * Records the user's answer to a newsletter opt-in prompt in the user settings and then navigates
 * away. NavigateTo stores the navigation callback that both commands use, so it must run before
 * either command. Accept saves the Accepted state and then asks the utility service to register
 * the consent. Only that request's success callback raises the state to Submitted. Decline saves
 * NotAccepted and sends no request.
 */
using System;
using System.Windows.Input;

using GALLANIX.MVVM;
using GALLANIX.Localization;

using TELTALIA.DataAccess;
using TELTALIA.Models;
using Serilog;
using UnityEngine;

namespace TELTALIA.ViewModels.Coach
{
    public class NewsletterConfirmationViewModel : BaseViewModel
    {
        #region Private fields
        private readonly UtilityService _utilityService;
        private readonly IUserSettings _userSettings;
        /// <summary>
        /// Set by NavigateTo and invoked by both commands; it is never cleared, so a later
        /// NavigateTo replaces it.
        /// </summary>
        private Action<string, object[]> _navigationRequest;
        #endregion

        #region Public data presentation properties
        public Localizator Localizator { get; set; }
        #endregion

        #region Public commands
        public ICommand DeclineCommand { get; private set; }
        public ICommand AcceptCommand { get; private set; }
        #endregion

        #region Constructor
        public NewsletterConfirmationViewModel(UtilityService utilityService, IUserSettings userSettings, Localizator localizator)
        {
            Localizator = localizator;
            _utilityService = utilityService;
            _userSettings = userSettings;
            DeclineCommand = new BaseCommand(execute_Decline);
            AcceptCommand = new BaseCommand(execute_Accept);
        }
        #endregion

        #region Public interface
        /// <summary>
        /// Leaving is never held back: the completion callback runs synchronously.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
        }
        #endregion

        #region Private functionality
        void execute_Accept(object o)
        {
            // Accepted is saved before the request starts, so the choice is kept even if the
            // success callback never runs; Submitted is written only inside that callback.
            _userSettings.NewsletterConfirmationState = NewsletterConfirmationState.Accepted;
            _userSettings.Save();

            _utilityService.UserHasConfirmedToReceiveNewsletter(() =>
            {
                _userSettings.NewsletterConfirmationState = NewsletterConfirmationState.Submitted;
                _userSettings.Save();
            }, null);

            // Navigation does not wait for the request, so the Submitted update may happen after
            // this view has been left.
            _navigationRequest("AnyView", null);
        }

        void execute_Decline(object o)
        {
            _userSettings.NewsletterConfirmationState = NewsletterConfirmationState.NotAccepted;
            _userSettings.Save();
            _navigationRequest("AnyView", null);
        }
        #endregion
    }
}
