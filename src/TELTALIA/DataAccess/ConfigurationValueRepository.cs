/*
 * Reads and writes key/value configuration rows in the ConfigurationValue table over a shared
 * SqliteConnection. GetAll maps every row to a ConfigurationValue model. Save converts each list
 * through toQueryable and applies the inserts, updates and deletes inside one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using SqliteExtensions.SimpleOrm;
using TELTALIA.Models;
using ConfigurationValueQueryable = TELTALIA.Models.Queryable.ConfigurationValue;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Stores the application configuration in ConfigurationValue. It belongs to this device and
    /// is not synchronized.
    /// </summary>
    public class ConfigurationValueRepository
    {
        private readonly SqliteConnection _sqliteConnection;

        public ConfigurationValueRepository(SqliteConnection sqliteConnection)
        {
            _sqliteConnection = sqliteConnection;
        }

        public IEnumerable<ConfigurationValue> GetAll()
        {
            // ToList runs the query before the command is disposed, so the returned list does not
            // depend on the command.
            using (var command = _sqliteConnection.CreateCommand())
            {
                return command.Query<ConfigurationValueQueryable>("SELECT * FROM ConfigurationValue")
                    .Select(x => new ConfigurationValue() { Key = x.key, Value = x.value }).ToList();
            }
        }

        /// <summary>
        /// Any of the lists may be null.
        /// </summary>
        public void Save(IEnumerable<ConfigurationValue> added, IEnumerable<ConfigurationValue> changed, IEnumerable<ConfigurationValue> removed)
        {
            // All three batches commit together; if any of them throws, the transaction is
            // disposed without a commit and none of the changes remain.
            using (var transaction = _sqliteConnection.BeginTransaction())
            {
                using (var command = _sqliteConnection.CreateCommand())
                {
                    // Microsoft.Data.Sqlite rejects a command that is not enlisted while its
                    // connection has a transaction open.
                    command.Transaction = transaction;
                    // Inserts run first, then updates, then deletes.
                    command.InsertMany(toQueryable(added));
                    command.UpdateMany(toQueryable(changed));
                    command.DeleteMany(toQueryable(removed));
                }
                transaction.Commit();
            }
        }

        private static List<ConfigurationValueQueryable> toQueryable(IEnumerable<ConfigurationValue> values)
        {
            // A null list becomes an empty one, so Save can be called with only some of the lists.
            return (values ?? Enumerable.Empty<ConfigurationValue>()).Select(x => new ConfigurationValueQueryable() { key = x.Key, value = x.Value }).ToList();
        }
    }
}
