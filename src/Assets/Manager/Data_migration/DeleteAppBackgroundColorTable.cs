/*
 * Drops the AppBackgroundColor table and all its rows; without IF EXISTS, SQLite reports an error
 * when the table is already absent.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("d94f62f6-cf67-45f0-b682-a1414bdeb54f"), ScriptOrder(64)]
    public class DeleteAppBackgroundColorTable : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                DROP TABLE AppBackgroundColor;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
