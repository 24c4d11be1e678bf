/*
 * Copies Lineup_In_Package into a staging table and drops the original. The package migration
 * later reads the copy to fill in team ids.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;


#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("df2a6ff1-b1b2-4ffa-9ea8-a1560134b602")]
    [DataMigration.ScriptOrder(44)]
    public class DropLineupInPackage : DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // Only id, lineup_id and package_id are carried over.
            // PrepareTablePackageForSynchronization joins this copy to _Lineup and _Team.
            cmd.CommandText = @"
                CREATE TABLE _Lineup_In_Package ( id INTEGER, lineup_id INTEGER, package_id INTEGER);

                INSERT INTO _Lineup_In_Package SELECT id, lineup_id, package_id FROM Lineup_In_Package;

                DROP TABLE Lineup_In_Package;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
