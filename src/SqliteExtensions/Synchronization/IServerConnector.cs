using System;

namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// The server side of the synchronization. Results come back through the callbacks, which may
    /// run later than the call returns. Guid.Empty as a log id means "from the beginning".
    /// </summary>
    public interface IServerConnector
    {
        /// <summary>
        /// Writes the server's logs after lastEventId into incomingLogRepository, then reports the
        /// server time.
        /// </summary>
        void GetLogs(Guid lastEventId, LogRepository incomingLogRepository, Action<GetLogsResponse> onSuccess, Action<GetLogsError, string> onFail);

        /// <summary>
        /// Sends the logs of outgoingLogRepository; lastEventId is the newest server log this side
        /// knows.
        /// </summary>
        void UploadLogs(Guid lastEventId, LogRepository outgoingLogRepository, Action onSuccess, Action<UploadLogsError, string> onFail);

        void HasChangesOnServer(Guid logId, Action<bool> onSuccess);

        void GetChangesOnServerCount(Guid logId, Action<int> onSuccess, Action<int, string> onFail);
    }
}
