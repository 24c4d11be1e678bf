/*
 * Step 3 creates Scenes with an id, a uid, text fields, tags and levels stored as text, integer
 * rating columns such as fitness and technics, a type and a sync state.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(3)]
	[ScriptId("ad42f92c-b5eb-4ddc-a701-1028aedbe8a5")]
	public class ScenesInitialTable : IDataMigrationScript
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                CREATE TABLE Scenes ( id INTEGER PRIMARY KEY AUTOINCREMENT, uid BIGINT, name varchar(50), owner varchar(50), tags varchar(200), levels varchar(200), description varchar(500), keypoints varchar(500), fitness INTEGER, technics INTEGER, tactics INTEGER, fun INTEGER, defense INTEGER, offense INTEGER, goalie INTEGER, type varchar(20), syncState varchar(50))          
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
