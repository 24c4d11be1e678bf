/*
 * Creates the Note table, which holds a dated entry with optional title, description and team.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("b088e456-87b4-4183-9592-b8a77608038d")]
    [DataMigration.ScriptOrder(55)]
    public class AddedCalendarEventTable : DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // color is required, while team_id may be NULL. When team_id is set, it must reference
            // a Team row.
            cmd.CommandText = @"
                CREATE TABLE Note (id TEXT PRIMARY KEY NOT NULL, date DATETIME NOT NULL, title TEXT, description TEXT, team_id TEXT, color TEXT NOT NULL,
                    FOREIGN KEY (team_id) REFERENCES Team(id));
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
