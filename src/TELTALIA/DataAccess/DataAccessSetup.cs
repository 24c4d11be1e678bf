using System.IO;
using SqliteExtensions;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Sqlite;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Each user has a database file of their own in the application's data folder, named by the
    /// user id, so users who sign in on one device keep their data apart.
    /// </summary>
    public class DataAccessSetup : IDataAccessSetup
    {
        private readonly IUserSettings _userSettings;
        private readonly IHCVApplication _application;
        private readonly IDataMigrator _dataMigrator;

        public DataAccessSetup(IUserSettings userSettings, IHCVApplication application, IDataMigrator dataMigrator)
        {
            _userSettings = userSettings;
            _application = application;
            _dataMigrator = dataMigrator;
        }

        public IDatabaseConnectionProvider Setup()
        {
            var connectionProvider = new DatabaseConnectionProvider(Path.Combine(_application.AppDataFolder, $"user_{_userSettings.UserId}.db"));
            using (var connection = connectionProvider.GetDatabaseConnection())
            {
                _dataMigrator.Migrate(connection);
            }

            return connectionProvider;
        }
    }
}
