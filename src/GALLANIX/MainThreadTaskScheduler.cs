/*
 * Runs actions on the Unity main thread: any thread enqueues through RunOnMainThread, and Update,
 * once per frame, runs at most one queued action and then every delayed task whose deadline has
 * passed. Delayed tasks are added to the deadline list by a queued action, so that list is only
 * touched from Update's thread. The component must have run Awake before any call, because Awake
 * creates the queue and publishes the instance that the static methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALLANIX
{
    /// <summary>
    /// Schedule tasks to be executed on the unity main thread
    /// </summary>
    public class MainThreadTaskScheduler : MonoBehaviour
    {
        public class Timeline
        {
            public float Timeout { get; private set; }
            public Action Task { get; private set; }

            public Timeline(int timeInMiliseconds, Action task)
            {
                float seconds = timeInMiliseconds / 1000f;
                // The deadline counts from when this constructor runs, which for ScheduleTask is
                // the frame that dequeues the scheduling action, not the original call.
                Timeout = Time.realtimeSinceStartup + seconds;
                Task = task;
            }
        }    

        private Queue<Action> _executionQueue;
        private List<Timeline> _timeLines = new List<Timeline>();
        private static MainThreadTaskScheduler _instance;

        void Awake()
        {
            _executionQueue = new Queue<Action>();
            _instance = this;
        }

        /// <summary>
        /// Should be called once per frame from the MonoBehaviour Update method on the main thread
        /// </summary>
        void Update()
        {
            if (_executionQueue == null) return;

            Action next = null;
            lock (_executionQueue)
            {
                if (_executionQueue.Count > 0)
                    next = _executionQueue.Dequeue();
            }
            // The action runs after the lock is released, so other threads are not blocked while
            // it executes.
            if (next != null)
                next.Invoke();

            var currentTime = Time.realtimeSinceStartup;
            // The list is kept in ascending deadline order, so the loop can stop at the first
            // entry that is not yet due.
            while (_timeLines.Count > 0 && _timeLines[0].Timeout < currentTime)
            {
                _timeLines[0].Task.Invoke();
                _timeLines.RemoveAt(0);
            }
        }

        /// <summary>
        /// The queue is locked, so this may be called from any thread while Update dequeues.
        /// </summary>
        public static void RunOnMainThread(Action task)
        {
            if(_instance == null)
            {
                throw new InvalidOperationException("The scene does not containe a MainThreadTaskScheduler, add the component to the scene");
            }

            lock (_instance._executionQueue)
            {
                _instance._executionQueue.Enqueue(task);
            }
        }

        public static void ScheduleTask(Action task, int timeInMiliseconds)
        {
            RunOnMainThread(() => 
            {
                var taskToSchedule = new Timeline(timeInMiliseconds, task);
                // Inserts before the first entry with a later deadline, so entries with equal
                // deadlines keep call order. For deadlines [1.0, 3.0] and a new 2.0, it lands at
                // index 1, and the append check below sees 2.0 < 3.0 and adds nothing.
                for (int i = 0; i < _instance._timeLines.Count; i++)
                {
                    if (taskToSchedule.Timeout < _instance._timeLines[i].Timeout)
                    {
                        _instance._timeLines.Insert(i, taskToSchedule);
                        break;
                    }
                }

                if(_instance._timeLines.Count == 0)
                {
                    _instance._timeLines.Add(taskToSchedule);
                }
                else if(taskToSchedule.Timeout >= _instance._timeLines.Last().Timeout)
                {
                    _instance._timeLines.Add(taskToSchedule);
                }

            });
        }
    }
}
