/*
 * First-order migration script that creates the IncomingLog, OutgoingLog, MergedIncomingLog and
 * MergedOutgoingLog tables. All four share the layout from LogHelper.GetLogTableCreationCommand
 * and are created one statement at a time on the same command.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;

namespace SqliteExtensions.Synchronization
{
    [ScriptId("31cfadf2-3e71-4cd7-a91e-590206dda52b")]
    [ScriptOrder(1)]
    public class LogsTableCreation : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = LogHelper.GetLogTableCreationCommand("IncomingLog");
            cmd.ExecuteNonQuery();

            cmd.CommandText = LogHelper.GetLogTableCreationCommand("OutgoingLog");
            cmd.ExecuteNonQuery();

            cmd.CommandText = LogHelper.GetLogTableCreationCommand("MergedIncomingLog");
            cmd.ExecuteNonQuery();

            cmd.CommandText = LogHelper.GetLogTableCreationCommand("MergedOutgoingLog");
            cmd.ExecuteNonQuery();
        }
    }
}
