/*
 * Inserts log rows into a named log table through one reused SQLite command, inside a transaction
 * that a subclass either begins itself or borrows from the caller. Callers call Execute for each
 * log, then Commit. Disposing without Commit rolls back, so a using block left early discards the
 * inserts. Each insert reports the new row id back as the log's OrderNumber.
 */
using System;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using SqliteExtensions.Logging;
using UnityEngine.Networking;

namespace SqliteExtensions.Synchronization
{
    public abstract class AddLogCommand : IDisposable
    {
        protected readonly SqliteCommand command;
        readonly LogMapper logMapper;
        /// <summary>
        /// Starts true so that disposal rolls back unless Commit ran first.
        /// </summary>
        bool rollbackChangesOnDispose = true;

        public AddLogCommand(SqliteConnection connection, string logTableName, LogMapper logMapper)
        {
            this.logMapper = logMapper;

            command = connection.CreateCommand();
            // The table name is concatenated because identifiers can't be parameters; the trailing
            // SELECT last_insert_rowid() makes ExecuteScalar return the rowid just inserted.
            command.CommandText = "INSERT INTO " + logTableName + @" (Id, Type, CreationDate, EntityType, EntityKey, TableName, Data) VALUES (@Id, @Type, @CreationDate, @EntityType, @EntityKey, @TableName, @Data);
                SELECT last_insert_rowid();";

            // Parameters are created once with DBNull placeholders; each Execute only replaces
            // their values.
            command.Parameters.Add(new SqliteParameter("@Id", DBNull.Value));
            command.Parameters.Add(new SqliteParameter("@Type", DBNull.Value));
            command.Parameters.Add(new SqliteParameter("@CreationDate", DBNull.Value));
            command.Parameters.Add(new SqliteParameter("@EntityType", DBNull.Value));
            command.Parameters.Add(new SqliteParameter("@EntityKey", DBNull.Value));
            command.Parameters.Add(new SqliteParameter("@TableName", DBNull.Value));
            command.Parameters.Add(new SqliteParameter("@Data", DBNull.Value));
        }

        public void Execute(Log log)
        {
    		if(log.Id == Guid.Empty)
	        {
                log.Id = Guid.NewGuid();
	        }

            var queryableLog = logMapper.ToQueryable(log);

            Execute(queryableLog);

            // The mapper produces a separate QueryableLog, so the row id assigned by the inner
            // Execute is copied back to the caller's Log.
            log.OrderNumber = queryableLog.OrderNumber;
        }

        public void Execute(QueryableLog log)
        {
			if(log.Id == Guid.Empty.ToString())
	        {
                log.Id = Guid.NewGuid().ToString();
	        }

            command.Parameters["@Id"].Value = log.Id;
            command.Parameters["@Type"].Value = log.Type;
            command.Parameters["@CreationDate"].Value = log.CreationDate;
            // Null values become DBNull so these columns receive SQL NULL.
            command.Parameters["@EntityType"].Value = (object)log.EntityType ?? DBNull.Value;
            command.Parameters["@EntityKey"].Value = (object)log.EntityKey ?? DBNull.Value;
            command.Parameters["@TableName"].Value = (object)log.TableName ?? DBNull.Value;
            command.Parameters["@Data"].Value = (object)log.Data ?? DBNull.Value;

            // SQLite returns last_insert_rowid() as a 64-bit integer, hence the long cast.
            // Example: if the last rowid was 41, this insert yields 42 as OrderNumber.
            var orderNumber = (long)command.ExecuteScalar();
            log.OrderNumber = orderNumber;
        }

        public void Commit()
        {
            // Cleared before CommitChanges so a later Dispose does not roll back committed work.
            rollbackChangesOnDispose = false;

            CommitChanges();
        }

        protected abstract void CommitChanges();
        protected abstract void RollbackChanges();

        public void Dispose()
        {
            Dispose(true);
        }

        void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (rollbackChangesOnDispose)
                {
                    RollbackChanges();
                }

                command.Dispose();
            }
        }
    }

    /// <summary>
    /// Marks a savepoint on the caller's transaction at construction, releases it on Commit and
    /// rolls back to it on dispose, leaving the outer transaction open.
    /// </summary>
    class AddLogCommandWithExternalTransaction : AddLogCommand
    {
        readonly SqliteTransaction transaction;

        public AddLogCommandWithExternalTransaction(SqliteConnection connection, SqliteTransaction transaction, string logTableName, LogMapper logMapper):base(connection,logTableName, logMapper)
        {
            this.transaction = transaction;
    
            command.Transaction = transaction;
    
            transaction.Save("AddLogCommand");
        }

        protected override void CommitChanges()
        {
            transaction.Release("AddLogCommand");
        }

        protected override void RollbackChanges()
        {
            transaction.Rollback("AddLogCommand");
        }
    }

    /// <summary>
    /// Begins its own transaction on the connection and commits or rolls it back itself.
    /// </summary>
    class AddLogCommandWithInternalTransaction : AddLogCommand
    {
        readonly SqliteTransaction transaction;

        public AddLogCommandWithInternalTransaction(SqliteConnection connection, string logTableName, LogMapper logMapper):base(connection, logTableName, logMapper)
        {
            transaction = connection.BeginTransaction();

            command.Transaction = transaction;
        }

        protected override void CommitChanges()
        {
            transaction.Commit();
        }

        protected override void RollbackChanges()
        {
            transaction.Rollback();
        }
    }
}
