/*
 * Row shape of a log-table entry: the Guid id and entity type are kept as text, the log type as an
 * int and Data as serialized text, with OrderNumber as an auto-incremented key.
 */
using SqliteExtensions.SimpleOrm;
using System;

namespace SqliteExtensions.Synchronization
{
    public class QueryableLog
    {
        [AutoIncrementPrimaryKey]
        public long OrderNumber { get; set; }
        public string Id { get; set; }
        public int Type { get; set; }
        public DateTime CreationDate { get; set; }
        public string EntityType { get; set; }
        public string EntityKey { get; set; }
        public string TableName { get; set; }
        public string Data { get; set; }
    }
}
