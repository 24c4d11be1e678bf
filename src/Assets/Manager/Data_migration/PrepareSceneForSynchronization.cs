using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;
using TELTALIA.Models.Mappers;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// Moves Scenes to Scene, keyed by a text id, and creates FileContent, the files that preview_id
    /// and file_id of a scene point to. _Scenes keeps the old integer ids beside the new ones for the
    /// steps at orders 46 and 50. The old tags, levels and file names of a scene are not carried
    /// over.
    /// </summary>
    [ScriptId("4862ce8a-b9d0-4cf2-86ad-bfd517bb59a3"), ScriptOrder(29)]
    public class PrepareSceneForSynchronization : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // Empty or null uid becomes 0, a scene the server does not know.
            cmd.CommandText = @"
                CREATE TABLE _Scenes ( id INTEGER, uuid TEXT, uid INTEGER, name TEXT, owner TEXT, description TEXT,
                    keypoints TEXT, fitness INTEGER, technics INTEGER, tactics INTEGER, fun INTEGER, defense INTEGER,
                    offense INTEGER, goalie INTEGER, type TEXT, flags INTEGER, is_hidden INTEGER, is_edited INTEGER);

                INSERT INTO _Scenes
                SELECT
                    id, null,
                    CASE
                        WHEN uid = '' THEN 0
                        WHEN uid IS NULL THEN 0
                        ELSE CAST(uid AS INTEGER)
                    END as uid,
                    name, owner, description, keypoints, fitness, technics, tactics, fun, defense,
                    offense, goalie, type, flags, is_hidden, is_edited
                FROM Scenes;
            ";

            cmd.ExecuteNonQuery();

            var ids = new List<KeyValuePair<int, long>>();
            cmd.CommandText = "SELECT id, uid FROM _Scenes";
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    ids.Add(new KeyValuePair<int, long>(reader.GetInt32(0), reader.GetInt64(1)));
                }
            }

            cmd.CommandText = "UPDATE _Scenes SET uuid = @uuid WHERE id=@id";

            foreach (var element in ids)
            {
                // A scene from the server gets the id its uid maps to; a local one a new id.
                var guid = element.Value > 0 ? SceneMapper.UidToId(element.Value) : Guid.NewGuid();

                cmd.Parameters.Add(new SqliteParameter("@id", element.Key));
                cmd.Parameters.Add(new SqliteParameter("@uuid", guid.ToString()));
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
            }

            cmd.CommandText = @"
                DROP TABLE Scenes;

                CREATE TABLE Scene ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT, owner TEXT, description TEXT,
                    keypoints TEXT, fitness INTEGER, technics INTEGER, tactics INTEGER, fun INTEGER,
                    defense INTEGER, offense INTEGER, goalie INTEGER, type TEXT, flags INTEGER, preview_id TEXT,
                    file_id TEXT, is_hidden INTEGER, is_edited INTEGER);

                INSERT INTO Scene
                SELECT uuid as id, name, owner, description, keypoints, fitness, technics, tactics,
                    fun, defense, offense, goalie, type, flags, NULL, NULL, is_hidden, is_edited
                FROM _Scenes;

                CREATE TABLE FileContent ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT);
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
