/*
 * Runs the migrator on throwaway SQLite databases and checks the result by querying them. An empty
 * database must record every script once, in script order, and end with every table and view the
 * app queries. Migrating a second time must leave the schema and counts unchanged. A database
 * shaped like an old install, with its own MigrationSchema list and rows in the old tables, must
 * keep those rows after moving to the new tables. snapshot folds a database's schema text and two
 * row counts into one string, so that two states can be compared.
 */
using System.Linq;
using Microsoft.Data.Sqlite;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Utilities;
using TELTALIA.Models.Mappers;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The migration scripts build the app's schema on an empty or an old database.
    /// </summary>
    public class DataMigrationTests
    {
        [Fact]
        public void EmptyDatabaseRunsEveryScriptOnceInOrderAndGetsTheQueriedTablesAndViews()
        {
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            using (var command = connection.CreateCommand())
            {
                var scripts = database.Migrator.MigrationScripts.ToList();
                // Sorting the orders and comparing them with the list as given checks that the
                // scripts are listed by ascending Order.
                Assert.Equal(scripts.Select(s => s.Order).OrderBy(o => o), scripts.Select(s => s.Order));
                var recorded = command.Query<PrimitiveQueryable<string>>("SELECT Id AS value FROM MigrationScript ORDER BY rowid");
                // The recorded Ids must match the script Ids one for one, so no script is missing
                // or recorded twice.
                Assert.Equal(scripts.Select(s => s.Id.ToString()), recorded.Select(r => r.value));

                foreach (var name in new[] { "Scene", "SceneBrowse", "SceneinPackageBrowse", "SceneInArticle", "Package",
                    "SceneInPackage", "PackageInCalendar", "PackageInCalendarBrowse", "DayAttributesStatistics", "Article",
                    "RecievedFile", "RecievedFileBrowse", "DownloadedRecievedPackage", "Note", "Team", "Player", "PlayerInTeam",
                    "Line", "Level", "Tag2", "SceneTag2", "SceneLevel", "FileContent", "ConfigurationValue", "Log",
                    "AsyncAction", "SynchronizationLog", "IncomingLog", "OutgoingLog" })
                {
                    // The count is discarded; SQLite fails the query when the table or view does
                    // not exist, so this checks that each name exists.
                    command.QuerySingle<int>("SELECT COUNT(*) FROM " + name);
                }
                // The migrated data must hold 12 Line rows under this team_id.
                Assert.Equal(12, command.QuerySingle<int>("SELECT COUNT(*) FROM Line WHERE team_id = '29a161ba-f885-4731-a776-b129b2657a7c'"));
            }
        }

        [Fact]
        public void MigratingAgainChangesNothing()
        {
            using (var database = new TestDatabase())
            {
                string before;
                using (var connection = database.Migrate())
                {
                    // Row counts of MigrationScript and Log are part of the snapshot, so a second
                    // run may add no rows to either.
                    before = snapshot(connection);
                }
                using (var connection = database.Migrate())
                {
                    Assert.Equal(before, snapshot(connection));
                }
            }
        }

        [Fact]
        public void OldDatabaseSkipsTheScriptsItsMigrationSchemaListsAndKeepsItsRows()
        {
            using (var database = new TestDatabase())
            {
                // An old database: the scripts of orders 1 to 10 ran and were recorded by file name.
                using (var connection = database.ConnectionProvider.GetDatabaseConnection())
                using (var command = connection.CreateCommand())
                {
                    // Only the scripts of orders 1 to 10 from the Assets.Manager.Data_migration
                    // namespace are run here; other scripts with those orders are left out.
                    foreach (var script in database.Migrator.MigrationScripts.Where(s => s.Order >= 1 && s.Order <= 10 &&
                        s.MigrationScript.GetType().Namespace == "Assets.Manager.Data_migration"))
                    {
                        script.MigrationScript.Migrate(command);
                    }
                    // The old tables are keyed by integer uids. MigrationSchema lists two scripts
                    // by file name, in the old way of recording them.
                    command.CommandText = @"
                        CREATE TABLE MigrationSchema ( id INTEGER PRIMARY KEY AUTOINCREMENT, script varchar(100) );
                        INSERT INTO MigrationSchema (script) VALUES ('V1_9__scene_add_times.sql'), ('V1_10__levels_and_tags_initial_table.sql');
                        INSERT INTO Packages (id, uid, name) VALUES (1, 3, 'Powerplay');
                        INSERT INTO Scenes (id, uid, name) VALUES (1, 7, 'Breakout');
                        INSERT INTO ScenesInPackage (scene_id, package_id, minutes, innerOrder) VALUES (1, 1, 10, 0);";
                    command.ExecuteNonQuery();
                }

                // This migration must read MigrationSchema and skip what it lists, moving the link
                // row into the new tables.
                using (var connection = database.Migrate())
                using (var command = connection.CreateCommand())
                {
                    var link = command.Query<TELTALIA.Models.Queryable.SceneInPackage>("SELECT * FROM SceneInPackage").Single();
                    // Old integer uids become the new ids through the mappers and are stored as
                    // strings: scene uid 7 and package uid 3.
                    Assert.Equal(SceneMapper.UidToId(7).ToString(), link.scene_id);
                    Assert.Equal(PackageMapper.UidToId(3).ToString(), link.package_id);
                    Assert.Equal(10, link.minutes);
                }
            }
        }

        private static string snapshot(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                // Ordering sqlite_master by name keeps the text stable between two runs.
                var schema = command.Query<PrimitiveQueryable<string>>("SELECT sql AS value FROM sqlite_master ORDER BY name");
                return string.Join("\n", schema.Select(s => s.value)) +
                    command.QuerySingle<int>("SELECT COUNT(*) FROM MigrationScript") + " " + command.QuerySingle<int>("SELECT COUNT(*) FROM Log");
            }
        }
    }
}
