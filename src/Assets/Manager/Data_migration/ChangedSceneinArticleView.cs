/*
 * Redefines SceneInArticle to list, for every article, the scenes of the package that shares the
 * article's id.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("3a6d1f64-4e5e-4850-8de8-e1b6d189f62c"), ScriptOrder(59)]
    public class ChangedSceneinArticleView : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The inner joins yield one row per scene per article; an article with no matching
            // package, or whose package has no scenes, contributes no rows.
            cmd.CommandText = @"
                DROP VIEW SceneInArticle;

                CREATE VIEW SceneInArticle AS 
                SELECT 
                    sip.scene_id AS scene_id, 
                    a.name AS article_name, 
                    a.id AS article_id
                FROM Article a
                INNER JOIN Package p ON p.id = a.id
                INNER JOIN SceneInPackage sip ON sip.package_id = p.id;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
