/*
 * Reads and writes change-log rows in a SQLite table whose name is fixed at construction. Queries
 * are format strings in which {0} is replaced by the table name, and their parameters come from
 * the public properties of an object. Each row is read into a QueryableLog by column name, and
 * QueryLog then maps it to Log through LogMapper. Writes go through an AddLogCommand, which either
 * uses the transaction supplied to the constructor or manages its own.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.Logging;
using SqliteExtensions.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SqliteExtensions.Synchronization
{
    public class LogRepository
    {
        private LogMapper _logMapper;
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;
        private IJsonSerializer _jsonSerializer;
        private string _logTableName;

        public string LogTableName
        {
            get
            {
                return _logTableName;
            }
        }

        public LogRepository(SqliteConnection connection, SqliteTransaction transaction, IJsonSerializer jsonSerializer, string logTableName)
        {
            _connection = connection;
            _transaction = transaction;
            _jsonSerializer = jsonSerializer;
            _logTableName = logTableName;
            _logMapper = new LogMapper(_jsonSerializer);
        }

        public List<Log> QueryLog(string query, object parameters = null)
        {
            return this.QueryQueryableLog(query, parameters).Select(x => _logMapper.ToEntity(x)).ToList();
        }

        /// <summary>
        /// Compares only the serialized Data strings, so two logs count as equal when their
        /// payloads serialize to the same text, whatever their Id, Type or dates.
        /// </summary>
        public bool IsDataEqual(Log log1, Log log2)
        {
            var queryableLog1 = _logMapper.ToQueryable(log1);
            var queryableLog2 = _logMapper.ToQueryable(log2);
            return queryableLog1.Data == queryableLog2.Data;
        }

        public List<QueryableLog> QueryQueryableLog(string query, object parameters = null)
        {
            var returnList = new List<QueryableLog>();
            using (var commandQuery = _connection.CreateCommand())
            {
                // The query is a composite format string, so literal braces must be doubled; with
                // table Logs, "SELECT * FROM {0} WHERE Id = @Id" becomes "SELECT * FROM Logs WHERE
                // Id = @Id".
                commandQuery.CommandText = string.Format(query, LogTableName);

                if (parameters != null)
                {
                    PropertyInfo[] properties = parameters.GetType().GetProperties();
                    foreach (PropertyInfo property in properties)
                    {
                        // Each property becomes a parameter named @ plus the property name, so new
                        // { Id = x } binds @Id, and a null value is sent as DBNull.
                        commandQuery.Parameters.Add(new SqliteParameter("@" + property.Name, property.GetValue(parameters, null) ?? System.DBNull.Value));
                    }
                }
                using (var reader = commandQuery.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var res = new QueryableLog();
                        // Columns are matched by name, so the select list may be in any order and
                        // unrecognised columns are ignored; a column left out of the select keeps
                        // the QueryableLog default.
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var name = reader.GetName(i);
                            if (name == "OrderNumber")
                                res.OrderNumber = reader.GetInt64(i);

                            if (name == "Id")
                                res.Id = reader.GetString(i);

                            if (name == "Type")
                                res.Type = reader.GetInt32(i);

                            if (name == "CreationDate")
                                res.CreationDate = reader.GetDateTime(i);

                            if (name == "EntityType")
                                res.EntityType = reader.GetString(i);

                            if (name == "EntityKey")
                                res.EntityKey = reader.GetString(i);

                            if (name == "TableName")
                                res.TableName = reader.GetString(i);

                            // Data is the only column checked for NULL here; when the stored value
                            // is NULL, Data stays null.
                            if (name == "Data" && !reader.IsDBNull(i))
                                res.Data = reader.GetString(i);
                        }
                        returnList.Add(res);
                    }
                }
            }

            return returnList;
        }

        public AddLogCommand CreateAddLogCommand()
        {
            // With no transaction from the constructor, the command manages an internal
            // transaction; otherwise it joins the caller's.
            if (_transaction == null)
            {
                return new AddLogCommandWithInternalTransaction(_connection, _logTableName, _logMapper);
            }
            else
            {
                return new AddLogCommandWithExternalTransaction(_connection, _transaction, _logTableName, _logMapper);
            }
        }

        public void AddRange(IEnumerable<Log> logs)
        {
            using (var command = CreateAddLogCommand())
            {
                foreach (var log in logs)
                {
                    command.Execute(log);
                }
                // Commit runs once after every log has been executed, so the batch is committed
                // together; if Execute throws, Commit is skipped and the command is still
                // disposed.
                command.Commit();
            }
        }

        /// <summary>
        /// Same flow as the Log overload, but takes rows that are already in stored form.
        /// </summary>
        public void AddRange(IEnumerable<QueryableLog> logs)
        {
            using (var command = CreateAddLogCommand())
            {
                foreach (var log in logs)
                {
                    command.Execute(log);
                }
                command.Commit();
            }
        }
    }
}
