/*
 * Replaces the integer-keyed roster with tables keyed by random text ids, all in one batch of SQL.
 * The old Team and Lineup rows are copied aside and their tables dropped, which frees the name
 * Team for the new table; _Players and _Lines pair each old player and line id with a fresh id.
 * The new Team, Player, PlayerInTeam and Line tables are then filled by joining through these
 * maps, so every map must be built before the table that reads it.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    /// <summary>
    /// Moves the roster to text ids: Team, Player, PlayerInTeam, and Line, which now belongs to a
    /// team instead of a lineup. _Team and _Lineup keep the old team and lineup ids for the package
    /// step at order 45.
    /// </summary>
    [ScriptId("3e145aa9-e70a-448d-81ea-a097144f7b11"), ScriptOrder(30)]
    public class PrepareRosterForSynchronization : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The uuid expression gives every row its own random id in Guid form. The old Players,
            // Player_In_Team, Lines and Line_In_Lineup stay; _Players and _Lines map their ids.
            cmd.CommandText = @"
                CREATE TABLE _Team ( id INTEGER, uuid TEXT, name TEXT, lineup_id INTEGER);
                INSERT INTO _Team SELECT id, lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' ||
                    hex(randomblob(2)) || '-' || hex(randomblob(6))), name, lineup_id FROM Team;
                DROP TABLE Team;

                CREATE TABLE _Lineup ( id INTEGER, name TEXT);
                INSERT INTO _Lineup SELECT id, name FROM Lineup;
                DROP TABLE Lineup;

                CREATE TABLE _Players ( id INTEGER, uuid TEXT);
                INSERT INTO _Players SELECT id, lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' ||
                    hex(randomblob(2)) || '-' || hex(randomblob(6))) FROM Players;

                CREATE TABLE _Lines ( id INTEGER, uuid TEXT);
                INSERT INTO _Lines SELECT id, lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' ||
                    hex(randomblob(2)) || '-' || hex(randomblob(6))) FROM Lines;

                CREATE TABLE Team ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT);
                INSERT INTO Team SELECT uuid as id, name FROM _Team;

                CREATE TABLE Player ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, first_name TEXT, last_name TEXT,
                    player_number INTEGER, block INTEGER, stickside TEXT, position TEXT, email TEXT, phone TEXT,
                    application_type INTEGER, send_invitation INTEGER, user_status INTEGER);
                INSERT INTO Player
                SELECT np.uuid as id, p.first_name, p.last_name, p.player_number, p.block, p.stickside, p.position,
                    p.email, p.phone, p.application_type, p.send_invitation, p.user_status
                FROM Players p
                INNER JOIN _Players np ON np.id = p.id;

                CREATE TABLE PlayerInTeam ( player_id TEXT NOT NULL COLLATE NOCASE, team_id TEXT NOT NULL COLLATE NOCASE,
                    FOREIGN KEY (player_id) REFERENCES Player(id), FOREIGN KEY (team_id) REFERENCES Team(id),
                    UNIQUE(player_id, team_id));
                INSERT INTO PlayerInTeam
                SELECT DISTINCT p.uuid as player_id, t.uuid as team_id
                FROM Player_In_Team pit
                INNER JOIN _Players p ON p.id = pit.player_id
                INNER JOIN _Team t ON t.id = pit.team_id;

                CREATE TABLE Line ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, team_id TEXT, name TEXT, color TEXT,
                    goaltender TEXT, left_defender TEXT, right_defender TEXT, left_wing TEXT, center TEXT, right_wing TEXT,
                    FOREIGN KEY (team_id) REFERENCES Team(id));
                INSERT INTO Line
                SELECT
                    nl.uuid as id,
                    (SELECT t.uuid FROM Line_In_Lineup lil INNER JOIN _Team t ON t.lineup_id = lil.lineup_id
                        WHERE lil.line_id = l.id LIMIT 1) as team_id,
                    l.name, l.color,
                    (SELECT uuid FROM _Players WHERE id = l.goaltender) as goaltender,
                    (SELECT uuid FROM _Players WHERE id = l.left_defender) as left_defender,
                    (SELECT uuid FROM _Players WHERE id = l.right_defender) as right_defender,
                    (SELECT uuid FROM _Players WHERE id = l.left_wing) as left_wing,
                    (SELECT uuid FROM _Players WHERE id = l.center) as center,
                    (SELECT uuid FROM _Players WHERE id = l.right_wing) as right_wing
                FROM Lines l
                INNER JOIN _Lines nl ON nl.id = l.id;
            ";

            // Every Players row has an entry in _Players, so each player is copied; DISTINCT folds
            // repeated player and team pairs into one row, which the UNIQUE constraint of
            // PlayerInTeam would otherwise refuse, and the inner joins drop memberships whose
            // player or team has no row.
            cmd.ExecuteNonQuery();
        }
    }
}
