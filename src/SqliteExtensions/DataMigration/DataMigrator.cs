/*
 * Finds every concrete IDataMigrationScript type in this assembly that carries a
 * ScriptIdAttribute, creates one instance of each and sorts them by ScriptOrderAttribute. Migrate
 * creates the bookkeeping table, then gives each script its own transaction: if its id is not yet
 * recorded, the script runs through RunMigrationScripts and is committed. RunMigrationScripts runs
 * each script on a command bound to the given transaction and records its id there, so a script
 * and its record are committed or rolled back together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SqliteExtensions.DataMigration
{
    /// <summary>
    /// Finds the migration scripts of this assembly and runs them in order. The ids of the scripts
    /// that ran are kept in MigrationScript (Id, ScriptName), which the migrator creates.
    /// </summary>
    public class DataMigrator : IDataMigrator
    {
        private readonly List<MigrationScriptDescriptor> _migrationScripts;

        public IEnumerable<MigrationScriptDescriptor> MigrationScripts => _migrationScripts;

        public DataMigrator()
        {
            // Sorting by full type name with ordinal comparison fixes the order of scripts that
            // share an Order value, so they run the same way on every machine.
            _migrationScripts = typeof(DataMigrator).Assembly.GetTypes()
                .Where(t => typeof(IDataMigrationScript).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ScriptIdAttribute>() != null)
                .Select(t => new MigrationScriptDescriptor
                {
                    Id = t.GetCustomAttribute<ScriptIdAttribute>().Id,
                    Order = t.GetCustomAttribute<ScriptOrderAttribute>().Order,
                    Name = t.Name,
                    MigrationScript = (IDataMigrationScript)Activator.CreateInstance(t)
                })
                .OrderBy(x => x.Order)
                .ThenBy(x => x.MigrationScript.GetType().FullName, StringComparer.Ordinal)
                .ToList();
        }

        public void Migrate(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                // COLLATE NOCASE makes ids that differ only in letter case count as the same
                // script.
                command.CommandText = "CREATE TABLE IF NOT EXISTS MigrationScript (Id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, ScriptName TEXT)";
                command.ExecuteNonQuery();
            }

            foreach (var script in _migrationScripts)
            {
                // If a script throws, this transaction is disposed without Commit and rolled back,
                // and the exception stops the remaining scripts.
                using (var transaction = connection.BeginTransaction())
                {
                    // Checked just before each script, because the script of order 0 records the
                    // ids of the scripts that an old database had already run.
                    if (!isRecorded(connection, transaction, script))
                    {
                        RunMigrationScripts(connection, new[] { script }, transaction);
                        transaction.Commit();
                    }
                }
            }
        }

        public void RunMigrationScripts(SqliteConnection connection, IEnumerable<MigrationScriptDescriptor> scripts, SqliteTransaction transaction)
        {
            foreach (var script in scripts)
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    script.MigrationScript.Migrate(command);

                    // The script may have left its own text and parameters on this shared command,
                    // so both are replaced before the bookkeeping insert.
                    command.Parameters.Clear();
                    // OR IGNORE turns an id that is already recorded into a no-op instead of a
                    // primary key error.
                    command.CommandText = "INSERT OR IGNORE INTO MigrationScript (Id, ScriptName) VALUES (@Id, @ScriptName)";
                    command.Parameters.Add(new SqliteParameter("@Id", script.Id.ToString()));
                    command.Parameters.Add(new SqliteParameter("@ScriptName", script.Name));
                    command.ExecuteNonQuery();
                }
            }
        }

        private static bool isRecorded(SqliteConnection connection, SqliteTransaction transaction, MigrationScriptDescriptor script)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT COUNT(*) FROM MigrationScript WHERE Id = @Id";
                command.Parameters.Add(new SqliteParameter("@Id", script.Id.ToString()));
                // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
                return (long)command.ExecuteScalar() > 0;
            }
        }
    }
}
