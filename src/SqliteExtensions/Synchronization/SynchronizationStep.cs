namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// The steps a synchronization reports, in the order they happen.
    /// </summary>
    public enum SynchronizationStep
    {
        GettingLogsFromServer,
        GetLogsWithErrors,
        GetLogsSuccesfull,
        DiffAndMerge,
        InsertingLogsSuccesfull,
        UploadingLogsToServer,
        LogsUploadedWithError,
        LogsUploadedSuccesfully,
        ExecutingAsyncActions,
        AsyncActionExecutedSuccesfully,
        AsyncActionExecutedWithError,
        SynchronizationCompleted,
        SynchronizationAlreadyInProgress
    }
}
