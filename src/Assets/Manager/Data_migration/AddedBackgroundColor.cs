using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_23: the app's background colours. The table is dropped again at order 64.
    /// </summary>
    [ScriptId("b4806437-462c-42a2-af38-9dae798b555a"), ScriptOrder(23)]
    public class AddedBackgroundColor : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                CREATE TABLE AppBackgroundColor ( id INTEGER PRIMARY KEY AUTOINCREMENT, r REAL, g REAL, b REAL)
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
