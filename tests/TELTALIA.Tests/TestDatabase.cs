using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Sqlite;
using SqliteExtensions.Synchronization;

namespace TELTALIA.Tests
{
    /// <summary>
    /// A new database file with the project's connection provider and migrator, as the app joins
    /// them. The SQLite provider is set once, as App.Start does.
    /// </summary>
    internal sealed class TestDatabase : IDisposable
    {
        private readonly string _path = Path.GetTempFileName();

        public DatabaseConnectionProvider ConnectionProvider { get; }
        public DataMigrator Migrator { get; } = new DataMigrator();

        static TestDatabase()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
        }

        public TestDatabase()
        {
            ConnectionProvider = new DatabaseConnectionProvider(_path);
        }

        public SqliteConnection Migrate()
        {
            var connection = ConnectionProvider.GetDatabaseConnection();
            Migrator.Migrate(connection);
            return connection;
        }

        /// <summary>
        /// The user's synchronization service over this database, with no server, as the repositories use it.
        /// </summary>
        public SynchronizationService CreateSynchronizationService()
        {
            return new SynchronizationService(NullLogger<SynchronizationService>.Instance, ConnectionProvider, null, new JsonSerializer(), Migrator);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(_path);
        }
    }
}
