/*
 * Performs ORM inserts, updates and deletes on one SQLite connection, and in the same command and
 * transaction writes a matching change-log entry for each. Every write goes through
 * executeDatabaseAction, which joins the open DatabaseTransaction if there is one and otherwise
 * opens, commits and disposes its own. Only one DatabaseTransaction may be open at a time, and it
 * is built with raiseNewChanges so local writes can be announced through NewChanges. Query methods
 * create commands on the connection without setting a transaction.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.Logging;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Utilities;
using System;
using System.Collections.Generic;

namespace SqliteExtensions.Synchronization
{
    public class SynchronizationDataRepository
    {
        private readonly SqliteConnection _databaseConnection;
        private readonly IJsonSerializer _jsonSerializer;
        /// <summary>
        /// Non-null while a transaction is open; BeginTransaction refuses to start another until
        /// this is back to null.
        /// </summary>
        internal DatabaseTransaction DatabaseTransaction { get; set; }

        public event Action<ChangesSource> NewChanges;
        public event Action<SynchronizationResults> SynchronizationCompleted;

        public SynchronizationDataRepository(IDatabaseConnectionProvider dataConnectionProvider, IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
            _databaseConnection = dataConnectionProvider.GetDatabaseConnection();
        }

        public DatabaseTransaction BeginTransaction()
        {
            if (DatabaseTransaction != null)
            {
                throw new InvalidOperationException("There is already a transaction in progress");
            }
            var transaction = _databaseConnection.BeginTransaction();
            // The wrapper receives raiseNewChanges, which is the only code shown that raises
            // NewChanges.
            this.DatabaseTransaction = new DatabaseTransaction(this, transaction, raiseNewChanges);

            return this.DatabaseTransaction;
        }

        /// <summary>
        /// Runs the action in the open transaction, or, when there is none, in a new transaction
        /// that is committed afterwards.
        /// </summary>
        public void ExecuteInTransactionIfAlreadyExists(Action<SqliteTransaction> action)
        {
            executeDatabaseAction(action);
        }

        private void executeDatabaseAction(Action<SqliteTransaction> action)
        {
            // Nested calls reuse the outer transaction, so their writes succeed or fail together
            // with it.
            if (this.DatabaseTransaction != null)
            {
                action(this.DatabaseTransaction._transaction);
            }
            else
            {
                // If the action throws, Commit is skipped and the transaction is disposed without
                // being committed.
                using (var transaction = this.BeginTransaction())
                {
                    action(transaction._transaction);
                    transaction.Commit();
                }
            }
        }

        public void Insert<T>(T entity)
        {
            executeDatabaseAction(tr => this.insertInternal(entity, tr));
        }

        private void insertInternal<T>(T entity, SqliteTransaction tr)
        {
            using (var command = _databaseConnection.CreateCommand())
            {
                // The transaction is set before both calls so that the entity write and its log
                // entry belong to the same unit.
                command.Transaction = tr;
                command.Insert(entity);
                command.LogInsert<T>(entity, _jsonSerializer);
            }
        }

        public void InsertMany<T>(List<T> entities)
        {
            // An empty list returns at once, so no transaction is opened and nothing is logged.
            if (entities.Count > 0)
            {
                executeDatabaseAction(tr => this.insertManyInternal(entities, tr));
            }
        }

        private void insertManyInternal<T>(List<T> entities, SqliteTransaction tr)
        {
            using (var command = _databaseConnection.CreateCommand())
            {
                command.Transaction = tr;
                // The rows are written first and logged second on the same command; if the write
                // throws, no log entries are added.
                command.InsertMany<T>(entities);
                command.LogInsertMany<T>(entities, _jsonSerializer);
            }
        }

        public void Update<T>(T entity)
        {
            executeDatabaseAction(tr => this.updateInternal(entity, tr));
        }

        private void updateInternal<T>(T entity, SqliteTransaction tr)
        {
            using (var command = _databaseConnection.CreateCommand())
            {
                command.Transaction = tr;
                command.Update(entity);
                command.LogUpdate(entity, _jsonSerializer);
            }
        }

        public void UpdateMany<T>(List<T> entities)
        {
            if (entities.Count > 0)
            {
                executeDatabaseAction(tr => this.updateManyInternal(entities, tr));
            }
        }

        public void updateManyInternal<T>(List<T> entities, SqliteTransaction tr)
        {
            using (var command = _databaseConnection.CreateCommand())
            {
                command.Transaction = tr;
                // Uses the same write-then-log order as the single-entity update.
                command.UpdateMany<T>(entities);
                command.LogUpdateMany<T>(entities, _jsonSerializer);
            }
        }

        public void Delete<T>(T entity)
        {
            executeDatabaseAction(tr => this.deleteInternal(entity, tr));
        }

        public void deleteInternal<T>(T entity, SqliteTransaction tr)
        {
            using (var command = _databaseConnection.CreateCommand())
            {
                command.Transaction = tr;
                command.Delete(entity);
                command.LogDelete<T>(entity, _jsonSerializer);
            }
        }

        public void DeleteMany<T>(List<T> entities)
        {
            if (entities.Count > 0)
            {
                executeDatabaseAction(tr => this.deleteManyInternal(entities, tr));
            }
        }

        public void deleteManyInternal<T>(List<T> entities, SqliteTransaction tr)
        {
            using (var command = _databaseConnection.CreateCommand())
            {
                command.Transaction = tr;
                // Uses the same write-then-log order and shared transaction as the insert and
                // update paths.
                command.DeleteMany<T>(entities);
                command.LogDeleteMany<T>(entities, _jsonSerializer);
            }
        }
        /// <summary>
        /// The list created first is only a default; the query result replaces it.
        /// </summary>
        public List<T> Query<T>(string query)
        {
            List<T> entities = new List<T>();
            using (var commandQuery = _databaseConnection.CreateCommand())
            {
                entities = commandQuery.Query<T>(query);
            }
            return entities;
        }

        public List<T> Query<T>(string query, object parameters)
        {
            List<T> entities = new List<T>();
            using (var commandQuery = _databaseConnection.CreateCommand())
            {
                entities = commandQuery.Query<T>(query, parameters);
            }
            return entities;
        }

        /// <summary>
        /// Reports a change with ChangesSource.Local and does nothing when NewChanges has no
        /// subscribers.
        /// </summary>
        private void raiseNewChanges()
        {
            NewChanges?.Invoke(ChangesSource.Local);
        }
    }
}
