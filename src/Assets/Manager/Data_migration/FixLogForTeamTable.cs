/*
 * Scans the logged changes for the Team table and, for each entity key, compares every Insert
 * entry with the entry logged just before it for the same key. When that earlier entry is a Delete
 * or an Update, the Insert entry's Type is overwritten with 1 in the Log table.
 */
using System;
using System.Linq;
using TELTALIA;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;

namespace Assets.Manager.Data_migration
{
    [ScriptId("c5c3ac70-8981-4084-9828-878ff29cffe7"), ScriptOrder(70)]
    public class FixLogForTeamTable : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            var jsonSerializer = new JsonSerializer();
            var logs = cmd.QueryLog("SELECT * FROM Log WHERE TableName = 'Team'", jsonSerializer);
            foreach (var item in logs.GroupBy(x => x.EntityKey)) {
                foreach (var teamLog in item.Where(x => x.Type == LogType.Insert)) {
                    // The predecessor is the entry with the highest OrderNumber below the
                    // insert's. For entries 1 Insert, 2 Delete, 3 Insert, entry 3 is rewritten,
                    // and entry 1, having no predecessor, is left as it is.
                    var log = item.Where(x => x.OrderNumber < teamLog.OrderNumber).OrderByDescending(x => x.OrderNumber).FirstOrDefault();
                    if (log != null) {
                        if (log.Type == LogType.Delete || log.Type == LogType.Update) {
                            cmd.CommandText = "UPDATE Log SET Type = 1  WHERE Id = @id";
                            cmd.Parameters.Clear();
                            // The id is bound as a string, and parameters are cleared before and
                            // after each run so the shared command carries only @id.
                            cmd.Parameters.Add(new SqliteParameter("@id", Convert.ToString(teamLog.Id)));
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }

        }
    }
}
