/*
 * Adds a nullable notes text column to Player, leaving existing players with NULL notes; SQLite
 * raises an error if a notes column is already present, so this can succeed only once per
 * database.
 */
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.DataMigration;
using SqliteExtensions;

namespace Assets.Manager.Data_migration
{
    [ScriptId("edc45c9f-9e1b-4026-bfd6-5c431dcbe3d7"), ScriptOrder(65)]
    public class AddedNoteFieldToPlayer : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Player
                  ADD notes TEXT;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
