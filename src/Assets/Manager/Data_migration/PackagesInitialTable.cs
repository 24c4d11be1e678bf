/*
 * Step 1 creates Packages with an autoincrement id, BIGINT uid and groupId columns, and text
 * columns for name, owner, description, keypoints, type and sync state.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(1)]
	[ScriptId("de8bfce7-8e7f-44c3-822c-a6adcfc4d581")]
	public class PackagesInitialTable : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                CREATE TABLE Packages ( id INTEGER PRIMARY KEY AUTOINCREMENT, uid BIGINT, groupId BIGINT, name varchar(50), owner varchar(50), description varchar(500), keypoints varchar(500), packageType varchar(50), syncState varchar(50))
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
