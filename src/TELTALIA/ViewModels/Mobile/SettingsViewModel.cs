/*
 * Builds three commands on top of the shared settings. Two commands open a selection dialog that
 * preselects the current value, shows each option by Name and writes the pick back to a base-class
 * property. The third asks for navigation to the terms view.
 */
using System.Windows.Input;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using TELTALIA.Utilities;
using Microsoft.Extensions.Logging;
using TELTALIA.Services;
using SqliteExtensions.Synchronization;

namespace TELTALIA.ViewModels.Mobile
{
    /// <summary>
    /// Mobile settings add picker dialogs for language and sport mode, and the way to the terms, on
    /// top of the shared settings.
    /// </summary>
    public class SettingsViewModel : Shared.SettingsViewModel
    {

        public ICommand SelectLanguageCommand { get; private set; }
        public ICommand SelectSportModeCommand { get; private set; }
        public ICommand ShowTermsAndConditionsCommand { get; private set; }

        private readonly ISelectionDialogPresenter selectionDialogPresenter;
        public SettingsViewModel(IImagePicker imagePicker, IBackgroundColorRepository backgroundColorRepositoiry, IUserSettings userSettings,IHCVApplication application,
            AccountManagmentService registrationService, IOptionDialogPresenter optionDialog, IWarningDialogPresenter warningDialog, IDataAccessSetup dataAccessSetup, IProgressPresenter progressPresenter,
            IOptionDialogPresenter dialogPresenter,SynchronizationService synchronizationService, ILogger logger, Localizator localizator, SynchronizedUserSettings synchronizedUserSettings, EnumUtilities enumUtilities,
            ITextInputDialogPresenter textInputDialogPresenter, ISelectionDialogPresenter selectionDialogPresenter, IUserManager userManager, PeriodicSyncService periodicSyncService,SynchronizationDialog synchronizationDialog)
            : base(imagePicker, backgroundColorRepositoiry, userSettings, application, registrationService, optionDialog, warningDialog, dataAccessSetup,
                   progressPresenter, dialogPresenter,synchronizationService,logger, localizator, synchronizedUserSettings, enumUtilities,textInputDialogPresenter,userManager, periodicSyncService,synchronizationDialog)
        {
            this.selectionDialogPresenter = selectionDialogPresenter;
            SelectLanguageCommand = new BaseCommand(execute_SelectLanguage);
            SelectSportModeCommand = new BaseCommand(execute_SelectSportMode);
            // _requestNavigation belongs to the base class and is read when the command runs, not
            // at construction. No navigation parameters are passed.
            ShowTermsAndConditionsCommand = new BaseCommand(o => _requestNavigation("TermsAndConditionView", null));
        }

        private void execute_SelectLanguage(object o)
        {
            var supportedLanguages = Localizator.GetSupportedLanguages();

            // Unlike the sport-mode list, which comes from the base-class _sportModes field, the
            // languages are fetched from the localizer each time the picker opens.
            selectionDialogPresenter.Show(Localizator.GetTranslationByKey("Language_Selection_Text"), SelectedLanguage, supportedLanguages, x => x.Name, selectedLanguage =>
             {
                 SelectedLanguage = selectedLanguage;

             }, null);
        }

        private void execute_SelectSportMode(object o)
        {
            // The choice is assigned through the SelectedSportMode property, not a field, so the
            // base class's setter logic runs.
            selectionDialogPresenter.Show(Localizator.GetTranslationByKey("SportMode_Selection_Text"), SelectedSportMode, _sportModes, x => x.Name, selectedSportMode =>
            {
                SelectedSportMode = selectedSportMode;

            }, null);
        }

    }
}
