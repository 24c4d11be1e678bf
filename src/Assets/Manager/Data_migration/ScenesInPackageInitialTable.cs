/*
 * Step 4 creates ScenesInPackage, which pairs a scene with a package and stores minutes and
 * innerOrder values for that entry.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(4)]
	[ScriptId("c139f7a6-e89e-49dc-9eb0-fb6f8f3e800d")]
	public class ScenesInPackageInitialTable : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                CREATE TABLE ScenesInPackage ( id INTEGER PRIMARY KEY AUTOINCREMENT, scene_id INTEGER, package_id INTEGER, minutes INTEGER, innerOrder INTEGER)
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
