/*
 * Step 9 adds nullable BIGINT creation_date and modification_date columns to Scenes, and rows that
 * existed before this step get NULL in both.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(9)]
	[ScriptId("988b026f-9fed-4f27-b2c1-87a993ee3d80")]
	public class SceneAddTimes : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                ALTER TABLE Scenes ADD creation_date BIGINT NULL;ALTER TABLE Scenes ADD modification_date BIGINT NULL
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
