/*
 * Step 6 creates Lines, Lineup and the link tables Line_In_Lineup and Lineup_In_Package in one
 * batch. Lines holds one integer per playing position, and the link tables pair ids without
 * foreign key constraints.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(6)]
	[ScriptId("00c2804e-9495-4832-bf1d-e995eab3ad94")]
	public class LineupInitialSchema : IDataMigrationScript 
	{
		public void Migrate(SqliteCommand cmd)
		{
	        cmd.CommandText = @"
                CREATE TABLE Lines ( id INTEGER PRIMARY KEY AUTOINCREMENT, left_defender INTEGER, right_defender INTEGER, left_wing INTEGER, right_wing INTEGER, center INTEGER, name varchar(80));CREATE TABLE Lineup ( id INTEGER PRIMARY KEY AUTOINCREMENT, name varchar(80));CREATE TABLE Line_In_Lineup ( id INTEGER PRIMARY KEY AUTOINCREMENT, line_id INTEGER, lineup_id INTEGER);CREATE TABLE Lineup_In_Package ( id INTEGER PRIMARY KEY AUTOINCREMENT, lineup_id INTEGER, package_id INTEGER)
            ";
	        cmd.ExecuteNonQuery();
		}
	}
}
