// Stand-in for the Unity host's main thread: work that other threads hand back to the main thread
// waits here until the player loop runs it in its next frame.
using System;
using System.Collections.Concurrent;

namespace UnityStub
{
    /// <summary>
    /// The queue of work for the main thread. The player loop empties it once a frame.
    /// </summary>
    public static class MainThread
    {
        private static readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

        public static void Post(Action action)
        {
            _queue.Enqueue(action);
        }

        public static void RunPending()
        {
            int count = _queue.Count;
            while (count-- > 0 && _queue.TryDequeue(out Action action))
            {
                action();
            }
        }
    }
}
