using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_18: the application a player uses; existing players get NULL.
    /// </summary>
    [ScriptId("c78e12a9-932e-458c-832d-5b0c50019f8e"), ScriptOrder(18)]
    public class AddedApplicationTypeToPlayers : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Players ADD application_type INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
