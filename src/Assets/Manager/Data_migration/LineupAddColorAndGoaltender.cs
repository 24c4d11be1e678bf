/*
 * Step 7 adds goaltender and color columns to Lines, which step 6 creates, running both ALTER
 * statements in one CommandText.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(7)]
	[ScriptId("23cf15ff-17d2-44ad-af7e-5ea7a0dbb75f")]
	public class LineupAddColorAndGoaltender : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                ALTER TABLE Lines ADD goaltender INTEGER;ALTER TABLE Lines ADD color varchar(15)
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
