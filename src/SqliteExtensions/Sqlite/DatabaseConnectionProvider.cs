using Microsoft.Data.Sqlite;

namespace SqliteExtensions.Sqlite
{
    /// <summary>
    /// Opens connections to one SQLite database file, which is created on the first open. Foreign
    /// keys are not enforced: the schema keeps rows that point to deleted rows (see
    /// RecievedFileBrowse), and SynchronizationLog's key points to a column of Log that is not
    /// unique.
    /// </summary>
    public class DatabaseConnectionProvider : IDatabaseConnectionProvider
    {
        private readonly string _connectionString;

        public DatabaseConnectionProvider(string databaseFilePath)
        {
            _connectionString = new SqliteConnectionStringBuilder { DataSource = databaseFilePath, ForeignKeys = false }.ToString();
        }

        public SqliteConnection GetDatabaseConnection()
        {
            var connection = new SqliteConnection(_connectionString);
            connection.Open();
            return connection;
        }
    }
}
