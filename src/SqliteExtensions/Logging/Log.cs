using System;

namespace SqliteExtensions.Logging
{
    /// <summary>
    /// One change of one row: its kind, when it was made, the row's type, key and table, and the
    /// row itself as an object of that type.
    /// </summary>
    public class Log
    {
        public long OrderNumber { get; set; }
        /// <summary>
        /// Guid.Empty until the log is stored.
        /// </summary>
        public Guid Id { get; set; }
        public LogType Type { get; set; }
        public DateTime CreationDate { get; set; }
        public Type EntityType { get; set; }
        public string EntityKey { get; set; }
        public string TableName { get; set; }
        public object Data { get; set; }

        /// <summary>
        /// A copy with the same values; Data is shared, not copied.
        /// </summary>
        public static Log Copy(Log source)
        {
            return new Log
            {
                OrderNumber = source.OrderNumber,
                Id = source.Id,
                Type = source.Type,
                CreationDate = source.CreationDate,
                EntityType = source.EntityType,
                EntityKey = source.EntityKey,
                TableName = source.TableName,
                Data = source.Data
            };
        }
    }
}
