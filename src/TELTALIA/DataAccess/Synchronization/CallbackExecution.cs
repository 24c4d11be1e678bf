/*
 * Runs callbacks on the thread whose SynchronizationContext was current at construction, inline
 * when already there and otherwise through the main-thread scheduler.
 */
using SqliteExtensions.Synchronization;

using System;
using System.Threading;

namespace TELTALIA.DataAccess.Synchronization
{
    public class CallbackExecution : ICallbackExecution
    {
        private SynchronizationContext _mainSynchronizationContext;
        public CallbackExecution()
        {
            _mainSynchronizationContext = SynchronizationContext.Current;
        }
        public void Execute(Action action)
        {
            // A null action is skipped only on this inline path; the other path passes it to the
            // scheduler unchecked.
            if(SynchronizationContext.Current == _mainSynchronizationContext)
            {
                if (action != null)
                    action();
            }
            else
            {
                GALLANIX.MainThreadTaskScheduler.RunOnMainThread(action);
            }
        }
    }
}
