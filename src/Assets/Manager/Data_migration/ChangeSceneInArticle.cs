/*
 * Rebuilds the SceneInArticle view so that scenes are tied to articles through the package each
 * article points to.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("15afca6a-b24b-47d8-8ac8-5ce520e1e3d0")]
    [DataMigration.ScriptOrder(48)]
    public class ChangeSceneInArticle : DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // DROP VIEW without IF EXISTS requires the old view to be present. A scene that sits
            // in several packages with articles appears once per article.
            cmd.CommandText = @"
                drop view SceneInArticle;
                create view SceneInArticle as
                select 
                    sip.scene_id as scene_id, 
                    a.name as article_name, 
                    a.id as article_id 
                from Article a 
                inner join Package p on p.id = a.package_id 
                inner join SceneInPackage sip on sip.package_id = p.id;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
