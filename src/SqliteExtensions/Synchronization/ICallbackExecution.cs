using System;

namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// Runs the synchronization's callbacks and events on the thread that should see them.
    /// </summary>
    public interface ICallbackExecution
    {
        void Execute(Action action);
    }
}
