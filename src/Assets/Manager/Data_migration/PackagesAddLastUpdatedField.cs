/*
 * Step 2 adds a nullable BIGINT lastUpdated column to Packages, which step 1 creates, and existing
 * rows get NULL in it.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(2)]
	[ScriptId("cdada354-1997-4a92-8bc4-52cd48b7def1")]
	public class PackagesAddLastUpdatedField : IDataMigrationScript
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                ALTER TABLE Packages ADD lastUpdated BIGINT NULL
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
