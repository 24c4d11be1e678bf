using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_22: whether a scene was edited; existing scenes get NULL.
    /// </summary>
    [ScriptId("09071dbf-e64b-48fe-bc88-ac69d8d663f9"), ScriptOrder(22)]
    public class AddedIsEditedToScenes : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Scenes ADD is_edited INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
