using TELTALIA.Models;

namespace TELTALIA.Helpers
{
    /// <summary>
    /// Keeps the sharing limit of a coach without a licence: such a coach may share only
    /// CoachLimitedConfiguration.MaxNumberOfShares files. The files shared are counted in the user's
    /// preferences.
    /// </summary>
    public class ShareHelper
    {
        private const string numberOfSharedFilesKey = "NumberOfSharedFiles";

        private readonly IUserSettings _userSettings;
        private readonly Configuration _configuration;

        public ShareHelper(IUserSettings userSettings, Configuration configuration)
        {
            _userSettings = userSettings;
            _configuration = configuration;
        }

        public bool CanShare()
        {
            if (_userSettings.UserRight != UserRight.ExpiredCoach)
            {
                return true;
            }
            return getNumberOfSharedFiles() < _configuration.CoachLimitedConfiguration.MaxNumberOfShares;
        }

        public void TrackFileShared()
        {
            _userSettings.Preferences[numberOfSharedFilesKey] = (getNumberOfSharedFiles() + 1).ToString();
            _userSettings.Save();
        }

        private int getNumberOfSharedFiles()
        {
            return _userSettings.Preferences.TryGetValue(numberOfSharedFilesKey, out var value) ? int.Parse(value) : 0;
        }
    }
}
