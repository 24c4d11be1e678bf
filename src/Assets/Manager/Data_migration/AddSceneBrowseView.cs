/*
 * Creates the SceneBrowse view, which returns each scene with its tag ids and level ids, each
 * folded into one comma-separated column.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("b337dd9c-5176-48fd-807e-d20dbf2e3fc0")]
    [DataMigration.ScriptOrder(51)]
    public class AddSceneBrowseView: DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // Tags and levels are grouped in separate subqueries before joining. This gives one
            // row per scene: a scene with 2 tags and 3 levels yields one row, not 6. The LEFT
            // JOINs keep scenes that have no tags or no levels, with NULL in that column.
            cmd.CommandText = @"
                CREATE VIEW SceneBrowse AS
                SELECT
                    s.*,
                    tags,
                    levels
                FROM Scene s
                LEFT JOIN (
                    SELECT
                        scene_id,
                        group_concat(tag_id) AS tags
                    FROM SceneTag
                    GROUP BY scene_id
                ) tags ON tags.scene_id = s.id
                LEFT JOIN (
                    SELECT
                        scene_id,
                        group_concat(level_id) AS levels
                    FROM SceneLevel
                    GROUP BY scene_id
                ) levels ON levels.scene_id = s.id
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
