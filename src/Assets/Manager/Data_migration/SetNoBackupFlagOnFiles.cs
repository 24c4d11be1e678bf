/*
 * Registers a migration whose Migrate runs no statements, so applying it leaves the schema and
 * data unchanged.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;
using SqliteExtensions.SimpleOrm;

namespace Assets.Manager.Data_migration
{
    [ScriptId("7276e4e8-2158-467b-b00e-fb4e27198a20"), ScriptOrder(67)]
    public class SetNoBackupFlagOnFiles : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
        }
    }
}
