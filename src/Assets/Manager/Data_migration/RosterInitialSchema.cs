/*
 * Step 5 creates Players, Team and Player_In_Team in one batch. Player_In_Team pairs player and
 * team ids, so a player can belong to several teams, and it has no foreign key constraints.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(5)]
	[ScriptId("063595e6-d6ec-4b69-8e50-1abfe60aaa74")]
	public class RosterInitialSchema : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                CREATE TABLE Players ( id INTEGER PRIMARY KEY AUTOINCREMENT, player_number INTEGER, block INTEGER, stickside varchar(10), position varchar(30), email varchar(60), phone varchar(50));CREATE TABLE Team ( id INTEGER PRIMARY KEY AUTOINCREMENT, name varchar(80));CREATE TABLE Player_In_Team ( id INTEGER PRIMARY KEY AUTOINCREMENT, player_id INTEGER, team_id INTEGER)
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
