/*
 * Appends a nullable animation_id text column to the Scene table; existing scenes read NULL, and
 * SQLite rejects the statement if Scene already has that column.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("e6894c0a-157d-4418-8cc6-0c9101e2ebe9"), ScriptOrder(75)]
    public class AddedAnimationIdToScene : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Scene
                  ADD animation_id TEXT;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
