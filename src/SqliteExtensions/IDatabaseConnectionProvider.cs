using Microsoft.Data.Sqlite;

namespace SqliteExtensions
{
    /// <summary>
    /// Hands out connections to the application's database. Every call returns a new, open
    /// connection, so the synchronization thread and the main thread never share one.
    /// </summary>
    public interface IDatabaseConnectionProvider
    {
        SqliteConnection GetDatabaseConnection();
    }
}
