using Microsoft.Data.Sqlite;

namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// Builds the merged outgoing and incoming logs from the local and the server log.
    /// </summary>
    public interface ILogMerge
    {
        void Merge(SqliteCommand command, LogRepository outgoingLogrepository, LogRepository incomingLogrepository, LogRepository mergedOutgoingLogrepository, LogRepository mergedIncomingLogrepository);
    }
}
