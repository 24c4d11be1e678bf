/*
 * Creates a PackageInCalendar table that assigns a date to a package, and a
 * PackageInCalendarBrowse view that returns each scheduled package's columns plus its date.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("a4fc4965-bf92-4561-b166-804e243a71be")]
    [DataMigration.ScriptOrder(54)]
    public class AddPackageInCalendar : DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The id column is both the primary key and a foreign key to Package, so a package can
            // have at most one calendar date. The view uses an inner join, so packages without a
            // calendar row are left out.
            cmd.CommandText = @"
                CREATE TABLE PackageInCalendar (id TEXT PRIMARY KEY NOT NULL, date DATETIME NOT NULL, 
                    FOREIGN KEY (id) REFERENCES Package(id));

                CREATE VIEW PackageInCalendarBrowse AS
                    SELECT
                        p.*,
                        pic.date
                    FROM Package p
                    INNER JOIN PackageInCalendar pic ON pic.Id = p.Id
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
