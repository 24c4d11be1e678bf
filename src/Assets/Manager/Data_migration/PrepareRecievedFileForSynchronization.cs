/*
 * Rebuilds RecievedFiles as RecievedFile, keyed by a Guid string that is derived from each row's
 * server_file_id. The work happens in a staging table _RecievedFiles. Rows are first deduplicated
 * per server file, then scene ids are swapped for scene uuids through _Scenes and the deleted flag
 * becomes active = 0. After the uuids are filled in C#, the table is recreated and non-empty
 * download paths move into a separate DownloadedRecievedPackage table.
 */
using System.Collections.Generic;
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;
using TELTALIA.Models.Mappers;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("c05bb589-c624-4fdd-94b8-b180f42bd164")]
    [DataMigration.ScriptOrder(50)]
    public class PrepareRecievedFileForSynchronization: DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The dedupe keeps only the lowest id for each server_file_id: rows 4 and 9 with the
            // same server id leave only row 4. This matters because the uuid is later derived from
            // server_file_id, and duplicate server ids would produce duplicate keys. scene_uuid
            // stays NULL when scene_id matches no _Scenes row.
            cmd.CommandText = @"
                CREATE TABLE _RecievedFiles (id INTEGER, uuid TEXT, sent_from_email TEXT, 
                    sent_from_id INTEGER, message TEXT, directory_path TEXT, 
                    file_name TEXT, server_file_id INTEGER, sent_date INTEGER, recieved_date INTEGER, 
                    expiration_date INTEGER, has_expired INTEGER, is_downloaded INTEGER, file_type TEXT,
                    is_deleted INTEGER, scene_id INTEGER, scene_uuid TEXT, active INTEGER);

                INSERT INTO _RecievedFiles SELECT id, NULL, sent_from_email, 
                    sent_from_id, message, directory_path, 
                    file_name, server_file_id, sent_date, recieved_date, 
                    expiration_date, has_expired, is_downloaded, file_type,
                    is_deleted, scene_id, NULL, 1 FROM RecievedFiles;

                DELETE FROM _RecievedFiles
                WHERE id NOT IN (
                    SELECT MIN (id)
                    FROM _RecievedFiles
                    GROUP BY server_file_id
                );

                UPDATE _RecievedFiles SET scene_uuid = (SELECT uuid FROM _Scenes WHERE id = scene_id);
                UPDATE _RecievedFiles SET active = 0 WHERE is_deleted = 1;
            ";

            cmd.ExecuteNonQuery();

            // Server ids are gathered before any update, so the command is free to be reused once
            // the reader is disposed.
            var ids = new List<int>();
            cmd.CommandText = "SELECT server_file_id FROM _RecievedFiles";
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // GetInt32 would throw on a null server_file_id, and the dedupe above leaves
                    // at most one such row; it gets the uuid of server id 0 below.
                    if (!reader.IsDBNull(0))
                        ids.Add(reader.GetInt32(0));
                }
            }

            // Each server id maps to its uuid through RecievedFileMapper.UidToId.
            cmd.CommandText = "UPDATE _RecievedFiles SET uuid = @uuid WHERE server_file_id=@server_file_id";

            foreach (var element in ids)
            {
                cmd.Parameters.Add(new SqliteParameter("@server_file_id", element));
                cmd.Parameters.Add(new SqliteParameter("@uuid", RecievedFileMapper.UidToId(element).ToString()));
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
            }

            // This must run after the loop: the loop's WHERE server_file_id=@server_file_id never
            // matches NULL, so null rows still have no uuid at this point.
            cmd.CommandText = "UPDATE _RecievedFiles SET uuid = @uuid WHERE server_file_id IS NULL";
            cmd.Parameters.Add(new SqliteParameter("@uuid", RecievedFileMapper.UidToId(0).ToString()));
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();

            // The new RecievedFile table drops directory_path, is_downloaded, has_expired,
            // is_deleted and server_file_id. Download state now comes from whether a
            // DownloadedRecievedPackage row exists, which the RecievedFileBrowse view reads. Rows
            // with a NULL or empty directory_path get no such row.
            cmd.CommandText = @"
                DROP TABLE RecievedFiles;

                CREATE TABLE RecievedFile (id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, sent_from_email TEXT, 
                    sent_from_id INTEGER, message TEXT, file_name TEXT, sent_date INTEGER, 
                    recieved_date INTEGER, expiration_date INTEGER, file_type TEXT,
                    scene_id TEXT, active INTEGER, FOREIGN KEY (scene_id) REFERENCES Scene(id));

                CREATE TABLE DownloadedRecievedPackage (id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, directory_path TEXT, 
                    FOREIGN KEY (id) REFERENCES RecievedFile(id));

                INSERT INTO RecievedFile SELECT 
                    uuid as id, sent_from_email, sent_from_id, message, 
                    file_name, sent_date, recieved_date, expiration_date, 
                    file_type, scene_uuid as scene_id, active
                    FROM _RecievedFiles;

                INSERT INTO DownloadedRecievedPackage SELECT uuid as id, directory_path FROM _RecievedFiles WHERE directory_path IS NOT NULL AND directory_path <> '';
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
