/*
 * Deletes every Article that has no Package with the same id and logs each deletion, so the change
 * log records the removals.
 */
using TELTALIA;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions;

namespace Assets.Manager.Data_migration
{
    [ScriptId("77871ff9-0574-43f3-98fa-1d4a063c29ce"), ScriptOrder(66)]
    public class DeleteArticleWithoutPackage : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            var jsonSerializer = new JsonSerializer();
            // The LEFT JOIN leaves p.ID NULL exactly when no package matches; if no article
            // qualifies, both calls receive an empty set.
            var deletedArticles = cmd.Query<Article>(@"
                SELECT a.*
                FROM
                    Article a
                    LEFT JOIN Package p on p.ID = a.ID
                WHERE p.ID IS NULL");

            cmd.DeleteMany(deletedArticles);
            cmd.LogDeleteMany(deletedArticles, jsonSerializer);
        }
    }
}
