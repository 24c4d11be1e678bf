/*
 * Step 8 adds first_name and last_name columns to Players, which step 5 creates, running both
 * ALTER statements in one CommandText.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(8)]
	[ScriptId("6144107e-8434-4d73-b7a7-af67bc1427ce")]
	public class RosterAddPlayerFullname : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                ALTER TABLE Players ADD first_name varchar(80);ALTER TABLE Players ADD last_name varchar(80)
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
