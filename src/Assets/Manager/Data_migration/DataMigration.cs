/*
 * Defines two database migration scripts, marked with order values 80 and 81. The first creates a
 * key/value table whose key is the primary key. The second copies scene-to-tag links from the
 * SceneTag and Tag join into SceneTag2, uppercasing tag names and skipping pairs already stored.
 * It then inserts the new rows and logs the insert.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Manager.Data_migration
{
    [ScriptId("25721e29-bcd2-490e-a30a-306827e477bd")]
    [ScriptOrder(80)]
    public class AddConfigurationTable : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                CREATE TABLE ConfigurationValue (key TEXT PRIMARY KEY, value TEXT)
                ";

            cmd.ExecuteNonQuery();
        }
    }

    [ScriptId("f1d57c23-0ff5-47d2-8f7a-31b0ab683c41")]
    [ScriptOrder(81)]
    [RunMigrationScriptOnSynchronization]
    public class MigrateDataFromSceneTagToSceneTag2 : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // Seeds the set with every (tag_name, scene_id) pair already in SceneTag2, so running
            // the script again only adds pairs that are not yet there.
            var alreadyInserted = new HashSet<(string, string)>(cmd.Query<TELTALIA.Models.Queryable.SceneTag2>("SELECT * FROM SceneTag2").Select(x => (x.tag_name, x.scene_id)));
            cmd.CommandText = @"
                SELECT
	                st.scene_id,
	                t.Name
                FROM
	                SceneTag st
	                INNER JOIN Tag t ON t.id = st.tag_id
            ";

            var toInsert = new List<TELTALIA.Models.Queryable.SceneTag2>();
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var scene_id = reader.GetString(0);
                    // Uppercasing merges tags that differ only by case: "Goal" and "goal" on scene
                    // "s1" both become ("GOAL", "s1") and produce one row.
                    var tagName = reader.GetString(1).ToUpper();
                    var _tuple = (tagName, scene_id);
                    if (!alreadyInserted.Contains(_tuple))
                    {
                        toInsert.Add(new TELTALIA.Models.Queryable.SceneTag2
                        {
                            scene_id = scene_id,
                            tag_name = tagName
                        });
                        // Adding the pair here also drops duplicates within this read, not just
                        // against rows that were already stored.
                        alreadyInserted.Add(_tuple);
                    }
                }
            }

            // Runs after the reader's using block has disposed the reader, so the same command is
            // free to execute the insert.
            cmd.InsertMany(toInsert);
            cmd.LogInsertMany(toInsert, new TELTALIA.JsonSerializer());
        }
    }
}
