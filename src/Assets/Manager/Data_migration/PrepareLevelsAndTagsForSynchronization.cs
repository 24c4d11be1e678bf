using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// Moves Levels and Tags to Level and Tag with text ids, and creates the links of scenes to
    /// them, SceneLevel and SceneTag. The old tables stay.
    /// </summary>
    [ScriptId("632b5e95-3c53-4133-9fe2-41779023898c"), ScriptOrder(31)]
    public class PrepareLevelsAndTagsForSynchronization : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The uuid expression gives every row its own random id in Guid form.
            cmd.CommandText = @"
                CREATE TABLE Level ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT, can_be_renamed INTEGER,
                    can_be_removed INTEGER);
                INSERT INTO Level SELECT lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' ||
                    hex(randomblob(2)) || '-' || hex(randomblob(6))), name, can_be_renamed, can_be_removed FROM Levels;

                CREATE TABLE Tag ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT, can_be_renamed INTEGER,
                    can_be_removed INTEGER);
                INSERT INTO Tag SELECT lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' ||
                    hex(randomblob(2)) || '-' || hex(randomblob(6))), name, can_be_renamed, can_be_removed FROM Tags;

                CREATE TABLE SceneLevel ( scene_id TEXT NOT NULL COLLATE NOCASE, level_id TEXT NOT NULL COLLATE NOCASE,
                    FOREIGN KEY (scene_id) REFERENCES Scene(id), FOREIGN KEY (level_id) REFERENCES Level(id),
                    UNIQUE(scene_id, level_id));

                CREATE TABLE SceneTag ( scene_id TEXT NOT NULL COLLATE NOCASE, tag_id TEXT NOT NULL COLLATE NOCASE,
                    FOREIGN KEY (scene_id) REFERENCES Scene(id), FOREIGN KEY (tag_id) REFERENCES Tag(id),
                    UNIQUE(scene_id, tag_id));
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
