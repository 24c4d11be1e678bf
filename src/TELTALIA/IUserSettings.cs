using System;
using System.Collections.Generic;
using System.ComponentModel;
using GALLANIX.Localization;
using TELTALIA.Models;

namespace TELTALIA
{
    /// <summary>
    /// The signed-in user's account data and preferences, kept on this device; Save writes them.
    /// </summary>
    public interface IUserSettings : INotifyPropertyChanged
    {
        int UserId { get; set; }
        string Email { get; set; }

        /// <summary>
        /// The password's hash (SecurityHelper.EncryptPasswordAsString).
        /// </summary>
        string Password { get; set; }
        int PasswordLength { get; set; }
        string SessionId { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        ApplicationType ApplicationType { get; set; }
        DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Player for a player account; for a coach account, Coach while the licence runs and
        /// ExpiredCoach when it is absent or past.
        /// </summary>
        UserRight UserRight { get; }
        UserPermission Permission { get; set; }
        DateTime LastUserVerification { get; set; }
        List<MemberInOrganisation> Organisations { get; set; }
        List<SponsorImage> GlobalSponsorImages { get; set; }
        LanguageTag SelectedLanguageTag { get; set; }
        string DateFormat { get; set; }
        SportMode SportMode { get; set; }
        bool UseLogoOnIce { get; set; }
        int AppBackgroundId { get; set; }
        PackageListOrder PackageListOrder { get; set; }
        NewsletterConfirmationState NewsletterConfirmationState { get; set; }
        bool LastSynchronizationFinishedWithErrors { get; set; }
        string ErrorDuringLastSynchronization { get; set; }

        /// <summary>
        /// Other values views keep for the user, by name.
        /// </summary>
        Dictionary<string, string> Preferences { get; }

        void Save();
    }
}
