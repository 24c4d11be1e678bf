/*
 * Seeds a first team when the Team table is empty. It inserts a team named "My Team" with a fixed
 * id, attaches twelve Line rows with fixed ids to it, and then records the team and its lines in
 * the change log. If any team already exists, nothing is written, so running it on a populated
 * database changes nothing.
 */
using System;
using TELTALIA;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions.SimpleOrm;

namespace Assets.Manager.Data_migration
{
    [ScriptId("b2ff8dd4-f82b-47a4-81f7-7d2324ec6dd0"), ScriptOrder(60)]
    public class AddDefaultTeamIfItDoesNotExist : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // Fixed id of the seeded team; AddedOriginalTeamIdFieldToTeam checks for this same
            // value to treat the team as predefined.
            var id = new Guid("29a161ba-f885-4731-a776-b129b2657a7c");
            var lineIds = new[] {
                new Guid("85b0a6fa-1362-4a84-8b28-c38a3f331f62"),   
                new Guid("274a7cd0-c78c-4620-b91c-7194c9726d5e"),
                new Guid("dffe0ac5-f0d6-423b-a3ce-dc32119b59f3"),
                new Guid("841b50aa-e6fb-4879-8821-aed0a92089c3"),
                new Guid("01323e89-e633-4d2d-a0d4-ca82c2da901b"),
                new Guid("d9308e2c-d236-40ac-a505-46b5221e5fed"),
                new Guid("cb6ad2cb-9291-4370-92fd-6347ba1dd916"),
                new Guid("ce264eec-d906-41ad-882c-10761336fbd9"),
                new Guid("4c5cc986-a7ec-42e1-8cb4-3bcfc47bd6a8"),
                new Guid("dcc8bb8d-8dd5-4f4b-b828-56b4ac9d862d"),
                new Guid("662fbedf-676f-477e-8086-0514f555cf47"),
                new Guid("f44d2497-9d85-40f2-88d8-4b598fa2140a")
            };

            cmd.CommandText = @"SELECT COUNT(*) FROM Team";
            // Microsoft.Data.Sqlite returns COUNT(*) as a 64-bit integer, hence the cast to long.
            // Parameters are cleared so the following INSERT starts from an empty set.
            var num = (long)cmd.ExecuteScalar();
            cmd.Parameters.Clear();

            if (num == 0) {
                cmd.CommandText = @"INSERT INTO Team (id, name) VALUES(@id, @name)";
                cmd.Parameters.Add(new SqliteParameter("@id", id.ToString()));
                cmd.Parameters.Add(new SqliteParameter("@name", "My Team"));
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();

                // The bound of 12 matches the twelve entries in lineIds, giving one line per fixed
                // id.
                for (int i = 0; i < 12; i++) {
                    cmd.CommandText = @"INSERT INTO Line (id, team_id) VALUES(@id, @team_id)";
                    cmd.Parameters.Add(new SqliteParameter("@id", lineIds[i].ToString()));
                    cmd.Parameters.Add(new SqliteParameter("@team_id", id.ToString()));
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }

                var jsonSerializer = new JsonSerializer();
                // The rows are read back after insertion, so the logged objects carry what the
                // tables now hold. Both log calls pass DateTime.MinValue.
                cmd.LogInsertMany(cmd.Query<Team>("SELECT * FROM Team WHERE id = '" + id.ToString() + "'"), jsonSerializer, DateTime.MinValue);
                cmd.LogInsertMany(cmd.Query<Line>("SELECT * FROM Line WHERE team_id = '" + id.ToString() + "'"), jsonSerializer, DateTime.MinValue);
            }
        }
    }
}
