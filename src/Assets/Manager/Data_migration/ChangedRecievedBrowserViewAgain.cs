/*
 * Redefines RecievedFileBrowse so that a received non-package file counts as downloaded only when
 * its scene still exists in Scene.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("85163c0c-7e7f-4e44-8842-98679a73e355"), ScriptOrder(62)]
    public class ChangedRecievedBrowserViewAgain : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // Through the Scene join, a file whose scene_id points at a deleted scene reads
            // is_downloaded 0, whereas checking scene_id alone, as ChangedRecievedBrowserView
            // does, gives 1.
            cmd.CommandText = @"
                DROP VIEW RecievedFileBrowse;

                CREATE VIEW RecievedFileBrowse AS
                SELECT
                    rf.*,
                    CASE 
                        WHEN file_type != 'package' THEN s.id IS NOT NULL 
                        ELSE drp.id IS NOT NULL END AS is_downloaded,
                    drp.directory_path as directory_path 
                FROM RecievedFile rf
                LEFT JOIN DownloadedRecievedPackage drp ON drp.id = rf.id
                LEFT JOIN Scene s ON s.id = rf.scene_id;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
