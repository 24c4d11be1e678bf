using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_17: a scene can be hidden; existing scenes get NULL.
    /// </summary>
    [ScriptId("a3867578-249d-4df2-b099-f41a9c3a116c"), ScriptOrder(17)]
    public class AddedIsHiddenToScene : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Scenes ADD is_hidden INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
