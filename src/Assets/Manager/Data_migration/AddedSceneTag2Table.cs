/*
 * Creates an empty SceneTag2 table for scene tags and rebuilds the SceneBrowse view to read tags
 * from it alongside levels from SceneLevel. Any earlier SceneTag2 is dropped first, so its rows
 * are discarded.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("bf39c134-a484-4677-8e14-80cd8903c568"), ScriptOrder(74)]
    public class AddedSceneTag2Table : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"DROP TABLE IF EXISTS SceneTag2;";
            cmd.ExecuteNonQuery();

            // UNIQUE over NOCASE columns rejects the pair ('a1','drill') when ('A1','Drill')
            // already exists.
            cmd.CommandText = @"
                CREATE TABLE SceneTag2 (scene_id TEXT NOT NULL COLLATE NOCASE, tag_name TEXT NOT NULL COLLATE NOCASE,
                    UNIQUE(scene_id, tag_name))
            ";
            cmd.ExecuteNonQuery();

            // Each scene appears once, with tags and levels as comma-separated lists built by
            // group_concat. A scene with no tags or no levels keeps its row through the LEFT JOINs
            // and gets NULL in that column.
            cmd.CommandText = @"
                DROP VIEW  SceneBrowse;
				CREATE VIEW SceneBrowse AS
                SELECT
                    s.*,
                    tags,
                    levels
                FROM Scene s
                LEFT JOIN (
                    SELECT
                        scene_id,
                        group_concat(tag_name) AS tags
                    FROM SceneTag2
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
