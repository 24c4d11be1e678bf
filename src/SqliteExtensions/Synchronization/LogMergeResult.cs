/*
 * Holds a merge's outgoing and incoming logs as two lists.
 */
using System.Collections.Generic;
using SqliteExtensions.Logging;

namespace SqliteExtensions.Synchronization
{
    public class LogMergeResult
    {
        public List<Log> Outgoing { get; set; }
        public List<Log> Incoming { get; set; }
    }
}
