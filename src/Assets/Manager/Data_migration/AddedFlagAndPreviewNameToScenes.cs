using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_11: the flags of a scene and the names of its preview and file; existing scenes get NULL.
    /// </summary>
    [ScriptId("c71df282-dc28-419c-ab7a-434c5c28a763"), ScriptOrder(11)]
    public class AddedFlagAndPreviewNameToScenes : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Scenes ADD flags INTEGER;
                ALTER TABLE Scenes ADD preview_name varchar(100);
                ALTER TABLE Scenes ADD file_name varchar(100)
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
