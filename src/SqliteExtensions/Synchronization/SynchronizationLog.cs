/*
 * Record of one synchronization run, pairing local and server log ids with the start time and a
 * reset flag; Id is auto-incremented.
 */
using SqliteExtensions.SimpleOrm;
using System;

namespace SqliteExtensions.Synchronization
{
    public class SynchronizationLog
    {
        [AutoIncrementPrimaryKey]
        public long Id { get; set; }
        public Guid LocalLogId { get; set; }
        public Guid ServerLogId { get; set; }
        public DateTime StartedAt { get; set; }
        public bool ForceReset { get; set; }
    }
}
