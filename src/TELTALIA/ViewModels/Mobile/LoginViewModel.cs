/*
 * Mobile login screen that adds a language picker to the shared login view model. The command
 * opens a selection dialog over the localizer's supported languages. Each entry is shown by name,
 * the current language is preselected, and the pick is written back to SelectedLanguage. All other
 * login behaviour comes from the base class.
 */
using System.Windows.Input;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Models;
using Microsoft.Extensions.Logging;

namespace TELTALIA.ViewModels.Mobile
{
    public class LoginViewModel : Shared.LoginViewModel
    {
        public ICommand SelectLanguageCommand { get; private set; }

        private readonly ISelectionDialogPresenter selectionDialogPresenter;

        public LoginViewModel(IHCVApplication application, Localizator localizator, ApplicationUtility applicationUtility,
        IWarningDialogPresenter warningDialogPresenter, ILogger logger, ISelectionDialogPresenter selectionDialogPresenter,AuthenticationService authenticationService,IUserManager userManager)
        : base(application, localizator, applicationUtility, warningDialogPresenter, logger,authenticationService, userManager)
        {
            this.selectionDialogPresenter = selectionDialogPresenter;
            // The command is created once here, so a view can bind to it as soon as the view model
            // exists.
            SelectLanguageCommand = new BaseCommand(execute_SelectLanguage);
        }

        private void execute_SelectLanguage(object o)
        {
            var supportedLanguages = Localizator.GetSupportedLanguages();
            var selectedLanguageIndex = supportedLanguages.FindIndex(x => x.Tag == SelectedLanguage.Tag);

            // The fourth argument picks the text shown for each entry. The callback assigns the
            // choice through the SelectedLanguage property, so the base class's setter logic runs.
            selectionDialogPresenter.Show(Localizator.GetTranslationByKey("Language_Selection_Text"), SelectedLanguage, supportedLanguages, x => x.Name, selectedLanguage =>
            {
                SelectedLanguage = selectedLanguage;

            }, null);
        }
    }
}
