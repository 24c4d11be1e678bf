using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_27: the organisation an article belongs to; existing articles get NULL.
    /// </summary>
    [ScriptId("882c9fea-fc31-4e0d-8c5d-5cdc907bbef5"), ScriptOrder(27)]
    public class AddedOrganisationUidColumnToArticle : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Articles ADD organisation_uid INTEGER
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
