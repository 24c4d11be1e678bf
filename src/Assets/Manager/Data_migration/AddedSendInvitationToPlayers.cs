using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_19: whether a player is to be invited; existing players get NULL.
    /// </summary>
    [ScriptId("26eece1b-6bc3-485b-8b7d-702db6c12909"), ScriptOrder(19)]
    public class AddedSendInvitationToPlayers : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Players ADD send_invitation INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
