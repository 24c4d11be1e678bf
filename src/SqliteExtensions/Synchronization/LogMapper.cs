/*
 * Converts log records between the in-memory Log form and the QueryableLog row form that is stored
 * in the log table. ToEntity parses the string Id into a Guid, casts the stored int back to
 * LogType and resolves the entity type from its stored name, then deserializes Data as that type.
 * ToQueryable does the reverse and serializes Data to a string.
 */
using SqliteExtensions.Logging;
using SqliteExtensions.Utilities;

namespace SqliteExtensions.Synchronization
{
    public class LogMapper
    {
        private IJsonSerializer _jsonSerializer;

        public LogMapper(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        public Log ToEntity(QueryableLog queryable)
        {
            var entity = new Log
            {
                OrderNumber = queryable.OrderNumber,
                Id = new System.Guid(queryable.Id),
                Type = (LogType)queryable.Type,
                CreationDate = queryable.CreationDate,
                EntityType = LogHelper.GetEntityTypeFromString(queryable.EntityType),
                EntityKey = queryable.EntityKey,
                TableName = queryable.TableName,
            };
            // Runs after the initializer because deserialization needs entity.EntityType, which is
            // only resolved inside it.
            entity.Data = _jsonSerializer.Deserialize(queryable.Data, entity.EntityType);

            return entity;
        }

        public QueryableLog ToQueryable(Log entity)
        {
            var queryable = new QueryableLog
            {
                OrderNumber = entity.OrderNumber,
                Id = entity.Id.ToString(),
                Type = (int)entity.Type,
                CreationDate = entity.CreationDate,
                EntityType = LogHelper.GetEntityName(entity.EntityType),
                EntityKey = entity.EntityKey,
                TableName = entity.TableName,
                Data = _jsonSerializer.Serialize(entity.Data)
            };

            return queryable;
        }
    }
}
