/*
 * Adapts a callback-based IServerConnector to Task-returning methods for getting and uploading
 * logs. Each call completes a TaskCompletionSource from either the success or the error callback
 * with a result object, never faulting the task, so awaiting code checks HasError.
 * HasChangesOnServer is passed straight through.
 */
using System;
using System.Threading.Tasks;

namespace SqliteExtensions.Synchronization
{
    internal class AsyncServerConnectorWrapper
    {
        readonly IServerConnector serverConnector;

        public AsyncServerConnectorWrapper(IServerConnector serverConnector)
        {
            this.serverConnector = serverConnector;
        }

        public Task<GetLogsResult> GetLogs(Guid lastLogId, LogRepository incomingLogRepository)
        {
            // The task completes only when the connector invokes one of the callbacks; a second
            // invocation makes SetResult throw.
            var tcs = new TaskCompletionSource<GetLogsResult>();

            serverConnector.GetLogs(lastLogId, incomingLogRepository, (response) =>
            {
                var result = new GetLogsResult()
                {
                    HasError = false,
                    Response = response
                };

                tcs.SetResult(result);
            }, (error, message) =>
            {
                var result = new GetLogsResult()
                {
                    HasError = true,
                    Error = error,
                    ErrorMessage = message
                };

                tcs.SetResult(result);
            });

            return tcs.Task;
        }

        public Task<UploadLogsResult> UploadLogs(Guid lastLogId, LogRepository outgoingLogRepository)
        {
            var tcs = new TaskCompletionSource<UploadLogsResult>();
            
            // The success callback carries no data, so the result only states that no error
            // occurred.
            serverConnector.UploadLogs(lastLogId, outgoingLogRepository, () =>
            {
                var result = new UploadLogsResult() { HasError = false };

                tcs.SetResult(result);
            }, (error, message) =>
            {
                var result = new UploadLogsResult()
                {
                    HasError = true,
                    Error = error,
                    ErrorMessage = message
                };

                tcs.SetResult(result);
            });

            return tcs.Task;
        }

        public void HasChangesOnServer(Guid logId, Action<bool> onSuccess)
        {
            serverConnector.HasChangesOnServer(logId, onSuccess);
        }
    }

    /// <summary>
    /// Response is filled on success; Error and ErrorMessage are filled when HasError is true.
    /// </summary>
    internal class GetLogsResult
    {
        public bool HasError { get; set; }
        public GetLogsResponse Response { get; set; }
        public string ErrorMessage { get; set; }
        public GetLogsError Error { get; set; }
    }

    /// <summary>
    /// Error and ErrorMessage are set only when HasError is true.
    /// </summary>
    internal class UploadLogsResult
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public UploadLogsError Error { get; set; }
    }
}
