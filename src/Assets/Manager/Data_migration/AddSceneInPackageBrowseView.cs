/*
 * Creates the SceneinPackageBrowse view, which returns one row for each scene-to-package link,
 * with the full scene row attached.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("c93c518b-1ebc-49b0-8b15-456c6800a274")]
    [DataMigration.ScriptOrder(49)]
    public class AddSceneInPackageBrowseView : DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The inner join drops links whose scene_id matches no Scene row. The scene_id column
            // repeats s.id, which s.* also contains.
            cmd.CommandText = @"
                CREATE VIEW SceneinPackageBrowse AS
                SELECT
					sip.scene_id,
                    sip.package_id,
                    s.*,
                    sip.inner_order,
                    sip.minutes
                FROM SceneInPackage sip
                INNER JOIN Scene s ON s.id = sip.scene_id
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
