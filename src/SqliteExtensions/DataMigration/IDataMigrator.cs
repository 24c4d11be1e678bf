using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace SqliteExtensions.DataMigration
{
    /// <summary>
    /// Brings a database up to date with the migration scripts.
    /// </summary>
    public interface IDataMigrator
    {
        /// <summary>
        /// Every known script, in the order they run.
        /// </summary>
        IEnumerable<MigrationScriptDescriptor> MigrationScripts { get; }

        /// <summary>
        /// Runs every script not yet recorded in MigrationScript, each in its own transaction.
        /// </summary>
        void Migrate(SqliteConnection connection);

        /// <summary>
        /// Runs the given scripts inside the caller's transaction, whether or not they already ran,
        /// and records those not yet recorded.
        /// </summary>
        void RunMigrationScripts(SqliteConnection connection, IEnumerable<MigrationScriptDescriptor> scripts, SqliteTransaction transaction);
    }
}
