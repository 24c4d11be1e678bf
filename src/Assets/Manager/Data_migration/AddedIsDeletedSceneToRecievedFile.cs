using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_15: a received file can be deleted, and an imported one points to its scene.
    /// </summary>
    [ScriptId("4b20f924-e013-4d42-b5ed-f0957ef41e30"), ScriptOrder(15)]
    public class AddedIsDeletedSceneToRecievedFile : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE RecievedFiles ADD is_deleted INTEGER;
                ALTER TABLE RecievedFiles ADD scene_id INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
