using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;

namespace SqliteExtensions.Migrations
{
    /// <summary>
    /// Creates Log, where every local change is written. Order 1 like the other log tables, so it
    /// exists before any script writes to it.
    /// </summary>
    [ScriptId("b8733180-899d-4375-b9fa-37c09d3d35c3")]
    [ScriptOrder(1)]
    public class LogTableCreation : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = LogHelper.GetLogTableCreationCommand("Log");
            cmd.ExecuteNonQuery();
        }
    }
}
