/*
 * Gives each calendar package its own copy of its team. For each package in
 * PackageInCalendarBrowse whose team is its own original, it inserts a copy of the team under a
 * fresh id, copies the team's player memberships and lines to the copy, and repoints the package
 * at it. Every insert and update is mirrored in the change log through the shared JsonSerializer.
 */
using System;
using System.Linq;
using TELTALIA;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions.Synchronization;
using SqliteExtensions.SimpleOrm;

namespace Assets.Manager.Data_migration
{
    [ScriptId("f9093e8f-e131-4cc9-a2f2-96fe51c2a83d"), ScriptOrder(72), RunMigrationScriptOnSynchronization]
    public class CloneTeamInCalendarPackage : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            var jsonSerializer = new JsonSerializer();

            // Only teams whose id equals original_team_id qualify; a team with a NULL
            // original_team_id fails the comparison and is skipped.
            var packages = cmd.Query<PackageInCalendarBrowse>(@"
                SELECT pic.*
                FROM
	                PackageInCalendarBrowse pic
	                INNER JOIN Team t ON  t.id = pic.team_id
                WHERE t.id == t.original_team_id");
            
            foreach (var package in packages) {
                // Only id is replaced, so the other fields loaded for the source team are inserted
                // unchanged. First throws if the team row is not found.
                var newTeam = cmd.Query<Team>("SELECT * FROM Team WHERE Id = @id", new { id = package.team_id }).First();
                newTeam.id = Guid.NewGuid().ToString();
                cmd.Insert(newTeam);
                cmd.LogInsert(newTeam, jsonSerializer);

                // Memberships are rebuilt as new PlayerInTeam pairs pointing at the copy, and the
                // source team keeps its own memberships.
                var playerinTeams = cmd.Query<Player>(@"
					select
						p.*
					from 
					PlayerInTeam pit
					inner join Player p on p.id = pit.player_id
					where pit.team_id = @teamId", new { teamId = package.team_id }).Select(p => new PlayerInTeam { team_id = newTeam.id, player_id = p.id });

                cmd.InsertMany(playerinTeams);
                cmd.LogInsertMany(playerinTeams, jsonSerializer);

                var lines = cmd.Query<Line>("select l.* from Line l where l.team_id = @teamId", new { teamId = package.team_id });
                // Each line gets a new id and the copy's team id, so the source team's lines stay
                // where they are.
                foreach (var line in lines) {
                    line.id = Guid.NewGuid().ToString();
                    line.team_id = newTeam.id;
                }

                cmd.InsertMany(lines);
                cmd.LogInsertMany(lines, jsonSerializer);

                var realpackage = cmd.Query<Package>("SELECT * FROM Package WHERE id = @id", new { id = package.id }).First();
                // Finally, the package row itself moves to the copy, and the update is logged.
                realpackage.team_id = newTeam.id;
                cmd.Update(realpackage);
                cmd.LogUpdate(realpackage, jsonSerializer);
            }
        }
    }
}
