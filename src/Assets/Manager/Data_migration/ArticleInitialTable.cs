/*
 * Migrate builds the Articles table with one CREATE TABLE on the command it is given and runs it.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// V1_13: the shop articles. package_uid is the uid of the package downloaded for the article.
    /// </summary>
    [ScriptId("95ed8f3e-0485-4247-be1e-ce713b319d23"), ScriptOrder(13)]
    public class ArticleInitialTable : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // AUTOINCREMENT keeps the ids of deleted articles from being given out again; price is
            // stored as text, and the SceneInArticle view at order 26 matches package_uid against
            // Packages.uid.
            cmd.CommandText = @"
                CREATE TABLE Articles ( id INTEGER PRIMARY KEY AUTOINCREMENT, uid BIGINT, name varchar(100), description varchar(1000),
                    thumbnail_url varchar(500), preview_url varchar(1000), levels varchar(200), animation_count INTEGER,
                    picture_count INTEGER, video_count INTEGER, created BIGINT, last_updated BIGINT, bought INTEGER,
                    price varchar(20), package_uid BIGINT)
            ";
            cmd.ExecuteNonQuery();
        }
    }
}
