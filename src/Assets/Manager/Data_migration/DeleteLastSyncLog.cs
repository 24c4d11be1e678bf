/*
 * Deletes the single SynchronizationLog row with the highest id; on an empty table the subquery
 * returns nothing and no row is removed.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("0af73115-3a56-4f71-8ad7-cd5b87745e57"), ScriptOrder(70)]
    public class DeleteLastSyncLog : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"delete from SynchronizationLog where id in(
	select id from SynchronizationLog order by id desc limit 1
)";

            cmd.ExecuteNonQuery();
        }
    }
}
