/*
 * Runs each callback immediately on the calling thread, ignoring a null action.
 */
using System;

namespace SqliteExtensions.Synchronization
{
    internal class DefaultCallbackExecution : ICallbackExecution
    {
        public void Execute(Action action)
        {
            action?.Invoke();
        }
    }
}
