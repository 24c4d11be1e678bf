/*
 * Holds pricing and coach usage limits as bindable view models. Every setter stores the value
 * first and then raises a change notification with the property's name, so a listener reading the
 * property in its handler sees the new value. The notification is raised even when the value did
 * not change. Configuration nests a CoachLimitedConfiguration, which stays null until it is
 * assigned.
 */
using GALLANIX.MVVM;

namespace TELTALIA
{
    /// <summary>
    /// Starts with limits of 1 drill, 1 video, 1 package, 2 teams and 15 shares until they are
    /// overwritten.
    /// </summary>
    public class CoachLimitedConfiguration : BaseViewModel
    {
        private int maxNumberOfCreatedDrills = 1;
        private int maxNumberOfCreatedVideos = 1;
        private int maxNumberOfCreatedPackages = 1;
        private int maxNumberOfCreatedTeams = 2;
        private int maxNumberOfShares = 15;

        public int MaxNumberOfCreatedDrills
        {
            get
            {
                return maxNumberOfCreatedDrills;
            }
            set
            {
                maxNumberOfCreatedDrills = value;
                NotifyPropertyChanged(nameof(MaxNumberOfCreatedDrills));
            }
        }

        public int MaxNumberOfCreatedVideos
        {
            get
            {
                return maxNumberOfCreatedVideos;
            }
            set
            {
                maxNumberOfCreatedVideos = value;
                NotifyPropertyChanged(nameof(MaxNumberOfCreatedVideos));
            }
        }

        public int MaxNumberOfCreatedPackages
        {
            get
            {
                return maxNumberOfCreatedPackages;
            }
            set
            {
                maxNumberOfCreatedPackages = value;
                NotifyPropertyChanged(nameof(MaxNumberOfCreatedPackages));
            }
        }

        public int MaxNumberOfCreatedTeams
        {
            get
            {
                return maxNumberOfCreatedTeams;
            }
            set
            {
                maxNumberOfCreatedTeams = value;
                NotifyPropertyChanged(nameof(MaxNumberOfCreatedTeams));
            }
        }

        public int MaxNumberOfShares
        {
            get
            {
                return maxNumberOfShares;
            }
            set
            {
                maxNumberOfShares = value;
                NotifyPropertyChanged(nameof(MaxNumberOfShares));
            }
        }
    }

    public class Configuration : BaseViewModel
    {
        /// <summary>
        /// Defaults to 129. The unit is not defined here.
        /// </summary>
        private int coachVersionPrice = 129;
        /// <summary>
        /// Replacing this whole object raises a change on Configuration. Changing a limit inside it
        /// raises only the nested object's own event.
        /// </summary>
        private CoachLimitedConfiguration coachLimitedConfiguration;

        public int CoachVersionPrice
        {
            get
            {
                return coachVersionPrice;
            }
            set
            {
                coachVersionPrice = value;
                NotifyPropertyChanged(nameof(CoachVersionPrice));
            }
        }

        public CoachLimitedConfiguration CoachLimitedConfiguration
        {
            get
            {
                return coachLimitedConfiguration;
            }
            set
            {
                // The value is stored as given, so assigning null is allowed and is reported like
                // any other change.
                coachLimitedConfiguration = value;
                NotifyPropertyChanged(nameof(CoachLimitedConfiguration));
            }
        }
    }
}
