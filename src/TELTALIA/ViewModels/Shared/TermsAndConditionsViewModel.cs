using System.IO;
using GALLANIX.MVVM;

namespace TELTALIA.ViewModels.Shared
{
    /// <summary>
    /// The privacy policy and terms and conditions, read from the copy that ApplicationFilesSetup
    /// keeps in the application settings folder.
    /// </summary>
    public class TermsAndConditionsViewModel : BaseViewModel
    {
        public string TermsAndConditions { get; }

        public TermsAndConditionsViewModel(IHCVApplication application)
        {
            TermsAndConditions = File.ReadAllText(application.PrivacyPolicyAndTermsAndConditions);
        }
    }
}
