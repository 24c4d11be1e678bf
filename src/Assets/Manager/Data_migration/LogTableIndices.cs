/*
 * Adds composite indexes on (EntityKey, TableName) to IncomingLog and OutgoingLog, which serve
 * lookups filtering on EntityKey or on both columns. The plain CREATE INDEX fails if an index of
 * either name already exists.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("1ecd6b8c-befa-4933-89ad-f783d4ca54e9"), ScriptOrder(71)]
    public class LogTableIndices : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                CREATE INDEX IX_IncomingLog_EntityKey_TableName ON IncomingLog (EntityKey, TableName);
                CREATE INDEX IX_OutgoingLog_EntityKey_TableName ON OutgoingLog (EntityKey, TableName);
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
