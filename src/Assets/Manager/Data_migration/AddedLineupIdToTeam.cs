using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_12: a team's lineup. The package step at order 45 finds a package's team through it.
    /// </summary>
    [ScriptId("23b0d7bb-30c2-47ac-ac7b-e7394ce4b602"), ScriptOrder(12)]
    public class AddedLineupIdToTeam : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Team ADD lineup_id INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
