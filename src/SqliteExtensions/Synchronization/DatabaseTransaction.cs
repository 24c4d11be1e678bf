/*
 * Wraps a SqliteTransaction with the repository that holds it and a callback for successful
 * commits. Dispose releases the transaction and clears the repository's DatabaseTransaction
 * property.
 */
using System;
using Microsoft.Data.Sqlite;

namespace SqliteExtensions.Synchronization
{
    public class DatabaseTransaction : IDisposable
    {
        internal readonly SqliteTransaction _transaction;
        private readonly Action _commitCallback;
        private readonly SynchronizationDataRepository _syncDataRepository;

        public DatabaseTransaction(SynchronizationDataRepository syncDataRepository, SqliteTransaction transaction, Action commitCallback)
        {
            this._syncDataRepository = syncDataRepository;
            _transaction = transaction;
            _commitCallback = commitCallback;
        }

        public void Commit()
        {
            _transaction.Commit();
            // Runs only after the database commit returns, so a throwing commit skips the
            // callback.
            _commitCallback.Invoke();
        }

        public void Rollback()
        {
            _transaction.Rollback();
        }

        public void Dispose()
        {
            _transaction.Dispose();
            _syncDataRepository.DatabaseTransaction = null;
        }
    }
}
