/*
 * The reasons GetLogs reports to its onFail callback, with a message.
 */
namespace SqliteExtensions.Synchronization
{
    public enum GetLogsError
    {
        UnknownError,
        LogIdDoesNotEsist
    }
}
