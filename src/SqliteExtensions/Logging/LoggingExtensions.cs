using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Synchronization;
using SqliteExtensions.Utilities;

namespace SqliteExtensions.Logging
{
    /// <summary>
    /// Writes the changes of rows to the Log table, on the given command and so in its
    /// transaction, and reads log entries back. A change is dated now (UTC) unless a date is given;
    /// an early date makes the entry lose against any other change when logs are merged.
    /// </summary>
    public static class LoggingExtensions
    {
        public static void LogInsert<T>(this SqliteCommand command, T entity, IJsonSerializer jsonSerializer, DateTime? creationDate = null)
        {
            command.Log(entity, LogType.Insert, typeof(T), jsonSerializer, creationDate);
        }

        public static void LogInsertMany<T>(this SqliteCommand command, IEnumerable<T> entities, IJsonSerializer jsonSerializer, DateTime? creationDate = null)
        {
            foreach (var entity in entities)
            {
                command.Log(entity, LogType.Insert, typeof(T), jsonSerializer, creationDate);
            }
        }

        public static void LogUpdate<T>(this SqliteCommand command, T entity, IJsonSerializer jsonSerializer, DateTime? creationDate = null)
        {
            command.Log(entity, LogType.Update, typeof(T), jsonSerializer, creationDate);
        }

        public static void LogUpdateMany<T>(this SqliteCommand command, IEnumerable<T> entities, IJsonSerializer jsonSerializer)
        {
            foreach (var entity in entities)
            {
                command.Log(entity, LogType.Update, typeof(T), jsonSerializer);
            }
        }

        public static void LogDelete<T>(this SqliteCommand command, T entity, IJsonSerializer jsonSerializer)
        {
            command.Log(entity, LogType.Delete, typeof(T), jsonSerializer);
        }

        public static void LogDeleteMany<T>(this SqliteCommand command, IEnumerable<T> entities, IJsonSerializer jsonSerializer)
        {
            foreach (var entity in entities)
            {
                command.Log(entity, LogType.Delete, typeof(T), jsonSerializer);
            }
        }

        /// <summary>
        /// Writes one log entry for a row of entityType. The entity key is the row's key (see
        /// SimpleOrmExtensions); the values of a key of several columns are joined with "|".
        /// </summary>
        public static void Log<T>(this SqliteCommand command, T entity, LogType type, Type entityType, IJsonSerializer jsonSerializer, DateTime? creationDate = null)
        {
            var entityKey = string.Join("|", SimpleOrmExtensions.GetKeyProperties(command, entityType)
                .Select(p => Convert.ToString(p.GetValue(entity), CultureInfo.InvariantCulture)));

            command.Parameters.Clear();
            command.CommandText = @"INSERT INTO Log (Id, Type, CreationDate, EntityType, EntityKey, TableName, Data)
                VALUES (@Id, @Type, @CreationDate, @EntityType, @EntityKey, @TableName, @Data)";
            command.Parameters.Add(new SqliteParameter("@Id", Guid.NewGuid().ToString()));
            command.Parameters.Add(new SqliteParameter("@Type", (int)type));
            command.Parameters.Add(new SqliteParameter("@CreationDate", creationDate ?? DateTime.UtcNow));
            command.Parameters.Add(new SqliteParameter("@EntityType", LogHelper.GetEntityName(entityType)));
            command.Parameters.Add(new SqliteParameter("@EntityKey", entityKey));
            command.Parameters.Add(new SqliteParameter("@TableName", LogHelper.GetTableName(entityType)));
            command.Parameters.Add(new SqliteParameter("@Data", jsonSerializer.Serialize(entity)));
            command.ExecuteNonQuery();
            command.Parameters.Clear();
        }

        /// <summary>
        /// Maps the selected log rows to Log, with Data read back as an object of its entity type.
        /// </summary>
        public static List<Log> QueryLog(this SqliteCommand command, string query, IJsonSerializer jsonSerializer, object parameters = null)
        {
            var logMapper = new LogMapper(jsonSerializer);
            return command.Query<QueryableLog>(query, parameters).Select(logMapper.ToEntity).ToList();
        }

        public static List<Log> QueryLog(this SqliteConnection connection, string query, IJsonSerializer jsonSerializer)
        {
            using (var command = connection.CreateCommand())
            {
                return command.QueryLog(query, jsonSerializer);
            }
        }
    }
}
