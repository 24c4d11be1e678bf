/*
 * The reasons UploadLogs reports to its onFail callback, with a message.
 */
namespace SqliteExtensions.Synchronization
{
    public enum UploadLogsError
    {
        UnknownError,
        LogIdNotFound,
        LogIdNotMatchingTheLastLogId
    }
}
