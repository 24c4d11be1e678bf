/*
 * Redefines the RecievedFileBrowse view to add a directory_path column from
 * DownloadedRecievedPackage alongside an is_downloaded flag.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("9df43806-dc2b-4921-abed-a3ad2ecb11da"), ScriptOrder(61)]
    public class ChangedRecievedBrowserView : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // is_downloaded is 1 or 0. For non-package files it is 1 when scene_id is set; for
            // packages it is 1 when a DownloadedRecievedPackage row with the same id exists. A
            // NULL file_type takes the package branch, since the comparison yields NULL.
            cmd.CommandText = @"
                DROP VIEW RecievedFileBrowse;

                CREATE VIEW RecievedFileBrowse AS
                SELECT
                    rf.*,
                    CASE WHEN file_type != 'package' THEN scene_id IS NOT NULL ELSE drp.id IS NOT NULL END AS is_downloaded,
                    drp.directory_path as directory_path 
                FROM RecievedFile rf
                LEFT JOIN DownloadedRecievedPackage drp ON drp.id = rf.id;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
