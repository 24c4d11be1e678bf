/*
 * Keeps the current user's account data and display choices in one in-memory UserData object,
 * which the public properties read and write, raising PropertyChanged on each change.
 * LoadLogedInUser or LoadUser replace that object from disk with XmlSerializer. Save writes it
 * back and marks the user as signed in; the setters themselves write nothing. Preferences is held
 * as a dictionary while the program runs and is turned into a list of Preference entries only for
 * the file, since XmlSerializer cannot write a Dictionary. UserRight is derived from
 * ApplicationType and ExpirationDate, so the setters of those two also announce it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GALLANIX.Localization;
using TELTALIA.Models;

namespace TELTALIA
{
    /// <summary>
    /// User settings kept as one XML file per e-mail address in the application settings folder
    /// (Users/{email}.xml). Save also records the user as the one signed in, whom
    /// LoadLogedInUser reads on the next start; a UserId of 0 there means nobody is signed in.
    /// </summary>
    public class XMLUserSettings : IUserSettings
    {
        private const string logedInUserFileName = "LogedInUser.txt";

        private readonly IHCVApplication _application;
        /// <summary>
        /// Starts as a fresh UserData so every getter works before any load: UserId 0,
        /// SelectedLanguageTag en_US, DateFormat dd.MM.yyyy and the lists empty.
        /// </summary>
        private UserData _data = new UserData();

        public event PropertyChangedEventHandler PropertyChanged;

        public XMLUserSettings(IHCVApplication application)
        {
            _application = application;
        }

        public int UserId
        {
            get { return _data.UserId; }
            set
            {
                _data.UserId = value;
                notifyPropertyChanged("UserId");
            }
        }

        public string Email
        {
            get { return _data.Email; }
            set
            {
                _data.Email = value;
                notifyPropertyChanged("Email");
            }
        }

        public string Password
        {
            get { return _data.Password; }
            set
            {
                _data.Password = value;
                notifyPropertyChanged("Password");
            }
        }

        public int PasswordLength
        {
            get { return _data.PasswordLength; }
            set
            {
                _data.PasswordLength = value;
                notifyPropertyChanged("PasswordLength");
            }
        }

        public string SessionId
        {
            get { return _data.SessionId; }
            set
            {
                _data.SessionId = value;
                notifyPropertyChanged("SessionId");
            }
        }

        public string FirstName
        {
            get { return _data.FirstName; }
            set
            {
                _data.FirstName = value;
                notifyPropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get { return _data.LastName; }
            set
            {
                _data.LastName = value;
                notifyPropertyChanged("LastName");
            }
        }

        public ApplicationType ApplicationType
        {
            get { return _data.ApplicationType; }
            set
            {
                _data.ApplicationType = value;
                notifyPropertyChanged("ApplicationType");
                // UserRight has no setter and is computed from this value, so its bindings only
                // learn of the change through this extra notification.
                notifyPropertyChanged("UserRight");
            }
        }

        public DateTime? ExpirationDate
        {
            get { return _data.ExpirationDate; }
            set
            {
                _data.ExpirationDate = value;
                notifyPropertyChanged("ExpirationDate");
                // The expiry decides between Coach and ExpiredCoach, so UserRight can change with
                // it.
                notifyPropertyChanged("UserRight");
            }
        }

        public UserPermission Permission
        {
            get { return _data.Permission; }
            set
            {
                _data.Permission = value;
                notifyPropertyChanged("Permission");
            }
        }

        public DateTime LastUserVerification
        {
            get { return _data.LastUserVerification; }
            set
            {
                _data.LastUserVerification = value;
                notifyPropertyChanged("LastUserVerification");
            }
        }

        /// <summary>
        /// Only replacing the list raises PropertyChanged; adding to or removing from the returned
        /// list changes _data directly, without an event.
        /// </summary>
        public List<MemberInOrganisation> Organisations
        {
            get { return _data.Organisations; }
            set
            {
                _data.Organisations = value;
                notifyPropertyChanged("Organisations");
            }
        }

        public List<SponsorImage> GlobalSponsorImages
        {
            get { return _data.GlobalSponsorImages; }
            set
            {
                _data.GlobalSponsorImages = value;
                notifyPropertyChanged("GlobalSponsorImages");
            }
        }

        public LanguageTag SelectedLanguageTag
        {
            get { return _data.SelectedLanguageTag; }
            set
            {
                _data.SelectedLanguageTag = value;
                notifyPropertyChanged("SelectedLanguageTag");
            }
        }

        public string DateFormat
        {
            get { return _data.DateFormat; }
            set
            {
                _data.DateFormat = value;
                notifyPropertyChanged("DateFormat");
            }
        }

        public SportMode SportMode
        {
            get { return _data.SportMode; }
            set
            {
                _data.SportMode = value;
                notifyPropertyChanged("SportMode");
            }
        }

        public bool UseLogoOnIce
        {
            get { return _data.UseLogoOnIce; }
            set
            {
                _data.UseLogoOnIce = value;
                notifyPropertyChanged("UseLogoOnIce");
            }
        }

        public int AppBackgroundId
        {
            get { return _data.AppBackgroundId; }
            set
            {
                _data.AppBackgroundId = value;
                notifyPropertyChanged("AppBackgroundId");
            }
        }

        public PackageListOrder PackageListOrder
        {
            get { return _data.PackageListOrder; }
            set
            {
                _data.PackageListOrder = value;
                notifyPropertyChanged("PackageListOrder");
            }
        }

        public NewsletterConfirmationState NewsletterConfirmationState
        {
            get { return _data.NewsletterConfirmationState; }
            set
            {
                _data.NewsletterConfirmationState = value;
                notifyPropertyChanged("NewsletterConfirmationState");
            }
        }

        public bool LastSynchronizationFinishedWithErrors
        {
            get { return _data.LastSynchronizationFinishedWithErrors; }
            set
            {
                _data.LastSynchronizationFinishedWithErrors = value;
                notifyPropertyChanged("LastSynchronizationFinishedWithErrors");
            }
        }

        public string ErrorDuringLastSynchronization
        {
            get { return _data.ErrorDuringLastSynchronization; }
            set
            {
                _data.ErrorDuringLastSynchronization = value;
                notifyPropertyChanged("ErrorDuringLastSynchronization");
            }
        }

        /// <summary>
        /// Any ApplicationType other than Coach gives Player, whatever the expiry. For a Coach the
        /// expiry is compared with the local clock on each read: with ExpirationDate one day ahead
        /// the result is Coach, and with yesterday's date or no date it is ExpiredCoach. The value
        /// can therefore change as time passes without any PropertyChanged.
        /// </summary>
        public UserRight UserRight
        {
            get
            {
                if (ApplicationType != ApplicationType.Coach)
                {
                    return UserRight.Player;
                }
                return ExpirationDate.HasValue && ExpirationDate.Value > DateTime.Now ? UserRight.Coach : UserRight.ExpiredCoach;
            }
        }

        /// <summary>
        /// Free key/value store kept apart from _data while running. LoadUser replaces the whole
        /// dictionary, and Save copies it into _data.Preferences just before writing. Changes to it
        /// raise no event.
        /// </summary>
        public Dictionary<string, string> Preferences { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// Reads the user who was signed in last; with no such user the settings stay empty (UserId 0).
        /// </summary>
        public void LoadLogedInUser()
        {
            // The marker file holds only the e-mail address written by the last Save, and that
            // address is the key handed to LoadUser.
            var path = Path.Combine(getUsersFolder(), logedInUserFileName);
            if (File.Exists(path))
            {
                LoadUser(File.ReadAllText(path));
            }
        }

        /// <summary>
        /// Reads the settings kept for the e-mail address; for an unknown address they stay as they are.
        /// </summary>
        public void LoadUser(string email)
        {
            var path = getUserFilePath(email);
            if (!File.Exists(path))
            {
                return;
            }
            using (var stream = File.OpenRead(path))
            {
                // The deserialized object replaces _data as a whole. Elements missing from the
                // file keep the defaults of UserData's initializers, because the serializer builds
                // the object through its parameterless constructor. No PropertyChanged is raised
                // for the replaced values.
                _data = (UserData)new XmlSerializer(typeof(UserData)).Deserialize(stream);
            }
            // Rebuilt after the read so that the dictionary matches the file; ToDictionary throws
            // ArgumentException if the file lists the same key twice.
            Preferences = _data.Preferences.ToDictionary(x => x.Key, x => x.Value);
        }

        public void Save()
        {
            // Creates Users on the first save, since File.Create below needs the folder.
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(getUsersFolder());
            // The dictionary is copied into the list form that XmlSerializer can write.
            _data.Preferences = Preferences.Select(x => new Preference() { Key = x.Key, Value = x.Value }).ToList();
            // The file is named by the current Email, so changing Email before saving writes a new
            // file and leaves the old one in place. File.Create overwrites an existing file.
            using (var stream = File.Create(getUserFilePath(Email)))
            {
                new XmlSerializer(typeof(UserData)).Serialize(stream, _data);
            }
            // Written after the user file, so the marker names an address only once that address's
            // file has been written.
            File.WriteAllText(Path.Combine(getUsersFolder(), logedInUserFileName), Email);
        }

        private string getUsersFolder()
        {
            return Path.Combine(_application.ApplicationSettingsDataFolder, "Users");
        }

        private string getUserFilePath(string email)
        {
            var name = string.Join("_", (email ?? "").ToLowerInvariant().Split(Path.GetInvalidFileNameChars()));
            return Path.Combine(getUsersFolder(), name + ".xml");
        }

        private void notifyPropertyChanged(string propertyName)
        {
            // The null-conditional call lets the setters run when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The content of a user's file.
        /// </summary>
        public class UserData
        {
            public int UserId { get; set; }
            public string Email { get; set; }
            public string Password { get; set; }
            public int PasswordLength { get; set; }
            public string SessionId { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public ApplicationType ApplicationType { get; set; }
            public DateTime? ExpirationDate { get; set; }
            public UserPermission Permission { get; set; }
            public DateTime LastUserVerification { get; set; }
            /// <summary>
            /// The initialized lists mean that a file without these elements still loads with empty
            /// lists rather than null.
            /// </summary>
            public List<MemberInOrganisation> Organisations { get; set; } = new List<MemberInOrganisation>();
            public List<SponsorImage> GlobalSponsorImages { get; set; } = new List<SponsorImage>();
            /// <summary>
            /// These defaults serve both a new user and a file that lacks the element.
            /// </summary>
            public LanguageTag SelectedLanguageTag { get; set; } = LanguageTag.en_US;
            public string DateFormat { get; set; } = "dd.MM.yyyy";
            public SportMode SportMode { get; set; }
            public bool UseLogoOnIce { get; set; }
            public int AppBackgroundId { get; set; }
            public PackageListOrder PackageListOrder { get; set; }
            public NewsletterConfirmationState NewsletterConfirmationState { get; set; }
            public bool LastSynchronizationFinishedWithErrors { get; set; }
            public string ErrorDuringLastSynchronization { get; set; }
            /// <summary>
            /// The file form of Preferences; the outer class keeps the live copy in its dictionary.
            /// </summary>
            public List<Preference> Preferences { get; set; } = new List<Preference>();
        }

        /// <summary>
        /// One entry of Preferences.
        /// </summary>
        public class Preference
        {
            /// <summary>
            /// Public settable Key and Value with the implicit parameterless constructor are what
            /// XmlSerializer needs to write and read each entry.
            /// </summary>
            public string Key { get; set; }
            public string Value { get; set; }
        }
    }
}
