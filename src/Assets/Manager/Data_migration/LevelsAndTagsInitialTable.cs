/*
 * Step 10 creates the Levels and Tags tables, each with an autoincrement id, a string_id, a name
 * and two flag columns. Its ScriptId equals the GUID mapped for V1_10 in
 * MigrationOfMigrationScripts.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(10)]
	[ScriptId("5486f4a3-b188-45f3-8f86-14f34464967b")]
	public class LevelsAndTagsInitialTable : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                CREATE TABLE Levels ( id INTEGER PRIMARY KEY AUTOINCREMENT,  string_id varchar(32),  name varchar(80), can_be_renamed INTEGER, can_be_removed INTEGER);
                CREATE TABLE Tags ( id INTEGER PRIMARY KEY AUTOINCREMENT,  string_id varchar(32),  name varchar(80), can_be_renamed INTEGER, can_be_removed INTEGER)
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
