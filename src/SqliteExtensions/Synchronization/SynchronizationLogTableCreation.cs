/*
 * Order-2 migration script that creates the SynchronizationLog table, with an autoincrement Id,
 * local and server log ids, a start time and a ForceReset flag stored as INTEGER.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace SqliteExtensions.Synchronization
{
    [ScriptId("cf1da6c9-8a5c-40f1-a677-83f2629674ea")]
    [ScriptOrder(2)]
    public class SynchronizationLogTableCreation : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The foreign key points to Log, which LogTableCreation creates at order 1.
            cmd.CommandText = @"CREATE TABLE SynchronizationLog 
                (Id INTEGER PRIMARY KEY AUTOINCREMENT, LocalLogId INTEGER, 
                ServerLogId INTEGER, StartedAt  DATETIME, ForceReset INTEGER,
                FOREIGN KEY (LocalLogId) REFERENCES Log(Id));";

            cmd.ExecuteNonQuery();
        }
    }
}
