/*
 * Inserts one team row through SynchronizationDataRepository and reads back the newest Log row. It
 * checks that the row records an insert for the Team table, keyed by the team's id. The stored
 * data must also deserialize back into a Team with the same name.
 */
using System;
using System.Linq;
using SqliteExtensions.Logging;
using SqliteExtensions.Synchronization;
using Xunit;
using Team = TELTALIA.Models.Queryable.Team;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Writes of synchronized rows leave their entry in the Log table.
    /// </summary>
    public class LoggingTests
    {
        [Fact]
        public void InsertThroughTheSynchronizationRepositoryLeavesItsLogRow()
        {
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            {
                var jsonSerializer = new JsonSerializer();
                var team = new Team { id = Guid.NewGuid().ToString(), name = "U12", original_team_id = null };
                // The insert goes through the synchronization repository, not plain SQL, because
                // that repository is the path expected to write the Log row.
                new SynchronizationDataRepository(database.ConnectionProvider, jsonSerializer).Insert(team);

                // Ordering by OrderNumber descending with limit 1 picks the row this insert just
                // wrote.
                var log = connection.QueryLog("SELECT * FROM Log ORDER BY OrderNumber DESC LIMIT 1", jsonSerializer).Single();
                Assert.Equal(LogType.Insert, log.Type);
                Assert.Equal(typeof(Team), log.EntityType);
                Assert.Equal("Team", log.TableName);
                Assert.Equal(team.id, log.EntityKey);
                // The JSON serializer passed to QueryLog turns the stored data back into a Team.
                Assert.Equal("U12", ((Team)log.Data).name);
            }
        }
    }
}
