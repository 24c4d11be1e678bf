/*
 * Step 79 adds a nullable integer group_id column to the Article table, and rows that already
 * exist get NULL in it.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.DataMigration
{
    [ScriptOrder(79)]
    [ScriptId("8c4457e0-cf2a-4963-b6aa-c4ae72af58fc")]
    public class AddGroupIdToArticle : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Article ADD group_id INTEGER;
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
