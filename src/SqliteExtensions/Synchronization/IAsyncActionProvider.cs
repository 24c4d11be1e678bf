using System;
using System.Collections.Generic;

namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// Work that follows the logs, such as moving files. The synchronization asks the provider
    /// which actions the merged logs need, stores them, and executes them until they succeed.
    /// It calls these methods by name, so an implementation must not overload them.
    /// </summary>
    public interface IAsyncActionProvider<T> where T : class
    {
        /// <summary>
        /// onFinish gets the result and additional data or an error message; it may run later.
        /// </summary>
        void Execute(T parameters, Action<AsyncActionResult, object> onFinish);

        IEnumerable<T> ProcessIncomingLogs(LogRepository incomingLogRepository);

        IEnumerable<T> ProcessOutgoingLogs(LogRepository outgoingLogRepository);
    }
}
