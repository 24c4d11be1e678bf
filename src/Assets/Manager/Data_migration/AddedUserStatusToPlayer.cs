using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_21: the user status of a player; existing players get NULL.
    /// </summary>
    [ScriptId("c082d4d8-a2fd-4a6c-abd0-e126c97335f9"), ScriptOrder(21)]
    public class AddedUserStatusToPlayer : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Players ADD user_status INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
