/*
 * Plain data classes that report synchronization progress: counts of async actions and logs, start
 * and finish details for each action, and error kinds with messages for fetching and uploading
 * logs. None of them has any behavior.
 */
using System;

namespace SqliteExtensions.Synchronization
{
    public class ExecutingAsyncActionsProgressReport
    {
        public int NumberOfActionsToExecute { get; set; }
    }

    public class FinishedAsyncActionProgressReport
    {
        public AsyncActionResult Result { get; set; }
        public int ToExecute { get; set; }
        public int Executing { get; set; }
        public object AsyncActionParameters { get; set; }
        public object AdditionalData { get; set; }
    }

    public class GetLogsSuccesfullProgressReport
    {
        public int NumberOfLogsFromServer { get; set; }
    }

    public class GetLogsWithErrorsProgressReport
    {
        public GetLogsError ErrorType { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class LogsUploadedWithErrorProgressReport
    {
        public UploadLogsError ErrorType { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class StartedAsyncActionProgressReport
    {
        public int ToExecute { get; set; }
        public int Executing { get; set; }
        /// <summary>
        /// The start report carries the action's Type, while the finish report carries its Result
        /// and AdditionalData instead.
        /// </summary>
        public Type AsyncActionType { get; set; }
        public object AsyncActionParameters { get; set; }
    }
}
