/*
 * Creates the RecievedFileBrowse view, which adds a computed is_downloaded flag and the download
 * directory to each received file.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("4a6e34a1-96ad-4e32-aa47-b26c40035a00")]
    [DataMigration.ScriptOrder(53)]
    public class AddedRecievedFileBrowserView: DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // For 'animation' files, is_downloaded is 1 when scene_id is set. For any other
            // file_type, it is 1 when a DownloadedRecievedPackage row exists. The LEFT JOIN keeps
            // files without such a row and leaves directory_path NULL for them.
            cmd.CommandText = @"
                CREATE VIEW RecievedFileBrowse AS
                SELECT
                    rf.*,
                    CASE WHEN file_type = 'animation' THEN scene_id IS NOT NULL ELSE drp.id IS NOT NULL END AS is_downloaded,
                    drp.directory_path as directory_path 
                FROM RecievedFile rf
                LEFT JOIN DownloadedRecievedPackage drp ON drp.id = rf.id
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
