/*
 * Checks that the synchronization repository can insert, update and delete rows of types that
 * carry no id, then reads the table contents and the log back with plain SQL. The tag is updated
 * in place through its name, one of two links is deleted, and the assertions show which rows
 * remain.
 */
using System.Collections.Generic;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Synchronization;
using TELTALIA.Models.Queryable;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Rows without an id are written by their table's primary key, or by every column.
    /// </summary>
    public class SimpleOrmTests
    {
        [Fact]
        public void RowsWithoutIdAreMatchedByPrimaryKeyOrByEveryColumn()
        {
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            using (var command = connection.CreateCommand())
            {
                var repository = new SynchronizationDataRepository(database.ConnectionProvider, new JsonSerializer());
                var tag = new Tag2 { name = "RED", visible = 1 };
                // The two links differ only in tag_name. A delete that matched on scene_id alone
                // would remove both rows and leave group_concat with no value instead of BLUE.
                var links = new List<SceneTag2>
                {
                    new SceneTag2 { scene_id = "s1", tag_name = "RED" },
                    new SceneTag2 { scene_id = "s1", tag_name = "BLUE" }
                };
                repository.Insert(tag);
                repository.InsertMany(links);

                tag.synonym_of = "CRIMSON";
                // Tag2 has no id, so this update has to find the row by name for synonym_of to
                // change.
                repository.Update(tag);
                repository.Delete(links[0]);

                Assert.Equal("CRIMSON", command.QuerySingle<string>("SELECT synonym_of FROM Tag2 WHERE name = 'RED'"));
                Assert.Equal("BLUE", command.QuerySingle<string>("SELECT group_concat(tag_name) FROM SceneTag2"));
                // The log entry of Type 1 must carry the tag's name as its key.
                Assert.Equal("RED", command.QuerySingle<string>("SELECT EntityKey FROM Log WHERE Type = 1"));
            }
        }
    }
}
