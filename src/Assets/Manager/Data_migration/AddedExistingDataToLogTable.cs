/*
 * Writes every existing row of the synchronized tables to the log by loading each table with Query
 * and passing the rows to LogInsertMany. Each table is handled with a separate pair of calls.
 * Referenced tables come before the tables that point to them: Scene before SceneTag, Package
 * before SceneInPackage and Article.
 */
using TELTALIA;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions.SimpleOrm;
using System;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("91cb419f-5cf1-4529-8863-7d23914874c5")]
    [DataMigration.ScriptOrder(52)]
    public class AddedExistingDataToLogTable: DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
			// One serializer instance is shared by every LogInsertMany call below.
			var jsonSerializer = new JsonSerializer();

			cmd.LogInsertMany(cmd.Query<Player>("SELECT * FROM Player"), jsonSerializer);
			cmd.LogInsertMany(cmd.Query<Team>("SELECT * FROM Team"), jsonSerializer);
			cmd.LogInsertMany(cmd.Query<Line>("SELECT * FROM Line"), jsonSerializer);
			cmd.LogInsertMany(cmd.Query<PlayerInTeam>("SELECT * FROM PlayerInTeam"), jsonSerializer);

			// Only tags with can_be_removed = 1 are logged. Tags with 0 get no log entry.
			cmd.LogInsertMany(cmd.Query<Tag>("SELECT * FROM Tag WHERE can_be_removed = 1"), jsonSerializer);

			// Non-removable levels get an extra DateTime argument of zero ticks. Removable levels,
			// on the next line, use the same call without it.
			cmd.LogInsertMany(cmd.Query<Level>("SELECT * FROM Level WHERE can_be_removed = 0"), jsonSerializer, new DateTime(0));
			cmd.LogInsertMany(cmd.Query<Level>("SELECT * FROM Level WHERE can_be_removed = 1"), jsonSerializer);

			cmd.LogInsertMany(cmd.Query<Scene>("SELECT * FROM Scene"), jsonSerializer);
			cmd.LogInsertMany(cmd.Query<SceneTag>("SELECT * FROM SceneTag"), jsonSerializer);
			cmd.LogInsertMany(cmd.Query<SceneLevel>("SELECT * FROM SceneLevel"), jsonSerializer);

			// Packages without a group_id are logged before grouped ones, because group_id refers
			// to another Package row.
			cmd.LogInsertMany(cmd.Query<Package>("SELECT * FROM Package WHERE group_id IS NULL"), jsonSerializer);
			cmd.LogInsertMany(cmd.Query<Package>("SELECT * FROM Package WHERE group_id IS NOT NULL"), jsonSerializer);

			cmd.LogInsertMany(cmd.Query<SceneInPackage>("SELECT * FROM SceneInPackage"), jsonSerializer);

			cmd.LogInsertMany(cmd.Query<Article>("SELECT * FROM Article"), jsonSerializer);

			cmd.LogInsertMany(cmd.Query<RecievedFile>("SELECT * FROM RecievedFile"), jsonSerializer);

			cmd.LogInsertMany(cmd.Query<FileContent>("SELECT * FROM FileContent"), jsonSerializer);
		}
    }
}
