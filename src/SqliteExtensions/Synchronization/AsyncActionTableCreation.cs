/*
 * Migration script that creates the AsyncAction table with an autoincrementing Id and text columns
 * for the action type and its data.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace SqliteExtensions.Synchronization
{
    [ScriptId("f9afa832-479d-439c-934d-5fa3d69b5971")]
    [ScriptOrder(2)]
    public class AsyncActionTableCreation : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"CREATE TABLE AsyncAction 
                (Id INTEGER PRIMARY KEY AUTOINCREMENT, ActionType TEXT, Data TEXT);";

            cmd.ExecuteNonQuery();
        }
    }
}
