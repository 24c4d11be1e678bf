/*
 * Migrate creates the RecievedFiles table with one CREATE TABLE on the command it is given and
 * runs it.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_14: the files other users sent; the dates are unix times in seconds.
    /// </summary>
    [ScriptId("46828e4b-e857-469f-ba7b-45de56f7fdce"), ScriptOrder(14)]
    public class RecievedFileInitialTable : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // has_expired and is_downloaded are INTEGER flags, and the step at order 15 adds
            // is_deleted and scene_id to this table.
            cmd.CommandText = @"
                CREATE TABLE RecievedFiles ( id INTEGER PRIMARY KEY AUTOINCREMENT, sent_from_email varchar(100), sent_from_id INTEGER,
                    message varchar(1000), directory_path varchar(500), file_name varchar(200), server_file_id INTEGER,
                    sent_date BIGINT, recieved_date BIGINT, expiration_date BIGINT, has_expired INTEGER,
                    is_downloaded INTEGER, file_type varchar(20))
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
