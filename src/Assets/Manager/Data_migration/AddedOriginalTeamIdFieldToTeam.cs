/*
 * Gives each team an original_team_id and fills it with the team's own id wherever it is still
 * NULL. It then logs an insert for every team and rebuilds the PackageInCalendarBrowse view so
 * each calendar package carries its team's original_team_id. The column uses COLLATE NOCASE, so
 * comparisons against it ignore letter case.
 */
using System;
using TELTALIA;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions;

namespace Assets.Manager.Data_migration
{
    [ScriptId("fe45cd9d-923a-43e7-967a-f3074c02b21d"), ScriptOrder(66)]
    public class AddedOriginalTeamIdFieldToTeam : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            var jsonSerializer = new JsonSerializer();
            cmd.CommandText = @"
                ALTER TABLE Team
                  ADD original_team_id TEXT COLLATE NOCASE;
            ";

            cmd.ExecuteNonQuery();

            // Right after the ALTER every row is NULL, so a team with id X gets original_team_id
            // X.
            cmd.CommandText = @"
                UPDATE Team SET original_team_id = id WHERE original_team_id IS NULL;
            ";

            cmd.ExecuteNonQuery();

            foreach (var team in cmd.Query<Team>("SELECT * FROM Team")) {
                // This is the id seeded by AddDefaultTeamIfItDoesNotExist; only that team is
                // logged with DateTime.MinValue, and the rest use LogInsert's default.
                if (team.id == "29a161ba-f885-4731-a776-b129b2657a7c") {//Predefined team
                    cmd.LogInsert(team, jsonSerializer, DateTime.MinValue);
                }
                else
                    cmd.LogInsert(team, jsonSerializer);
            }

            // The inner joins keep only packages that have both a PackageInCalendar row and an
            // existing team.
            cmd.CommandText = @"
                DROP VIEW IF EXISTS PackageInCalendarBrowse;
                CREATE VIEW PackageInCalendarBrowse AS
                    SELECT
                        p.*,
                        pic.date,
                        t.original_team_id
                    FROM Package p
                    INNER JOIN PackageInCalendar pic ON pic.Id = p.Id
                    INNER JOIN Team t ON t.Id = p.team_id
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
