using Microsoft.Data.Sqlite;

namespace SqliteExtensions.DataMigration
{
    /// <summary>
    /// One step of the database schema. The class carries ScriptId and ScriptOrder; Migrate runs
    /// its SQL on the given command, which is already bound to the migration's transaction.
    /// </summary>
    public interface IDataMigrationScript
    {
        void Migrate(SqliteCommand cmd);
    }
}
