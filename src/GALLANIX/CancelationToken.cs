using System;
using System.Collections.Generic;

namespace GALLANIX
{
    /// <summary>
    /// Lets the UI cancel running work. The work registers how to stop itself; RequestCancelation
    /// runs those actions, and Canceled is raised once every one of them has reported completion
    /// (at once when none is registered).
    /// </summary>
    public class CancelationToken
    {
        private readonly List<Action<CancelationCompletedEventHnadler>> _cancelActions = new List<Action<CancelationCompletedEventHnadler>>();

        public event CancelationCompletedEventHnadler Canceled;

        public void Register(Action<CancelationCompletedEventHnadler> cancel)
        {
            _cancelActions.Add(cancel);
        }

        public void RequestCancelation()
        {
            int pending = _cancelActions.Count;
            if (pending == 0)
            {
                Canceled?.Invoke();
                return;
            }
            foreach (var cancel in _cancelActions.ToArray())
            {
                cancel(() =>
                {
                    if (--pending == 0)
                    {
                        Canceled?.Invoke();
                    }
                });
            }
        }
    }
}
