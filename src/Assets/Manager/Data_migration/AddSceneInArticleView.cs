using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_26: the articles each scene is part of, through the package downloaded for the article.
    /// It is rebuilt at order 48.
    /// </summary>
    [ScriptId("9cfbcb4f-d8fe-4f26-8198-1db953bcb5a1"), ScriptOrder(26)]
    public class AddSceneInArticleView : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                CREATE VIEW SceneInArticle AS
                SELECT
                    sip.scene_id AS scene_id,
                    a.name AS article_name,
                    a.id AS article_id
                FROM Articles a
                INNER JOIN Packages p ON p.uid = a.package_uid
                INNER JOIN ScenesInPackage sip ON sip.package_id = p.id
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
