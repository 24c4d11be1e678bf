/*
 * Creates Tag2 keyed by name, with three flag columns and a synonym_of text column. Because name
 * is the primary key, each name can appear only once, and inserting a duplicate name fails.
 */
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.DataMigration
{
    [ScriptOrder(76)]
    [ScriptId("2d7b901b-926c-4538-b85c-34553e9f832d")]
    public class AddedTag2Table : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                CREATE TABLE Tag2 (name TEXT PRIMARY KEY NOT NULL, can_be_renamed INTEGER, can_be_removed INTEGER, visible INTEGER, synonym_of TEXT);
            ";
            cmd.ExecuteNonQuery();
        }

    }
}
