// Stand-in for the Unity engine's player loop: the frame cycle that calls the scripts' Awake, Start,
// Update, LateUpdate and OnDestroy, steps coroutines and runs the main-thread queue. The host and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStub
{
    /// <summary>
    /// The engine's frame cycle. RunFrame advances Time, then runs the main-thread queue, the pending Starts,
    /// Update, the coroutines that wait for a frame or an operation, LateUpdate, the coroutines that wait for the
    /// end of the frame, and last the Destroys asked for during the frame. Inside a frame, awaited tasks come
    /// back to the main-thread queue, as under Unity's synchronization context.
    /// </summary>
    public static class PlayerLoop
    {
        /// <summary>Pause between two frames of RunFramesUntil, so that background work can come in.</summary>
        public const int FrameMilliseconds = 10;

        private const float MaximumDeltaTime = 1f / 3f;
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly SynchronizationContext _context = new MainThreadContext();
        private static Thread _mainThread;
        private static float _lastFrameTime;

        internal static int FrameCount { get; private set; }

        /// <summary>True on the thread that runs the frames, and anywhere before the first frame.</summary>
        internal static bool IsMainThread => _mainThread == null || _mainThread == Thread.CurrentThread;

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            _mainThread = _mainThread ?? Thread.CurrentThread;
            InContext(() =>
            {
                FrameCount++;
                float now = Time.realtimeSinceStartup;
                Time.deltaTime = Math.Min(now - _lastFrameTime, MaximumDeltaTime);
                _lastFrameTime = now;
                try
                {
                    MainThread.RunPending();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                foreach (Behaviour behaviour in _behaviours.ToArray().Where(b => IsRunning(b) && !b._started))
                {
                    behaviour._started = true;
                    if (Send(behaviour, "Start") is IEnumerator routine && behaviour is MonoBehaviour mono)
                    {
                        StartCoroutine(mono, routine);
                    }
                }
                Broadcast("Update");
                ResumeCoroutines(false);
                Broadcast("LateUpdate");
                ResumeCoroutines(true);
                foreach (Object obj in _toDestroy.ToArray())
                {
                    DestroyNow(obj);
                }
                _toDestroy.Clear();
            });
        }

        /// <summary>
        /// Runs frames, FrameMilliseconds apart, until done() is true (tested before each frame) or maxFrames
        /// frames have run. Returns done() at the end.
        /// </summary>
        public static bool RunFramesUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                RunFrame();
                Thread.Sleep(FrameMilliseconds);
            }
            return done();
        }

        /// <summary>Ends the application: OnApplicationQuit on every script, then every GameObject is destroyed.</summary>
        public static void Quit()
        {
            InContext(() =>
            {
                foreach (Behaviour behaviour in _behaviours.ToArray().Where(b => b._awoken))
                {
                    Send(behaviour, "OnApplicationQuit");
                }
                foreach (GameObject gameObject in GameObject._all.Where(g => g.transform.parent == null).ToArray())
                {
                    DestroyNow(gameObject);
                }
                _toDestroy.Clear();
            });
        }

        internal static void Add(Behaviour behaviour)
        {
            _behaviours.Add(behaviour);
            if (behaviour.gameObject.activeInHierarchy)
            {
                Awake(behaviour);
            }
        }

        internal static void Awake(Behaviour behaviour)
        {
            behaviour._awoken = true;
            Send(behaviour, "Awake");
        }

        internal static void DestroyLater(Object obj)
        {
            if (!_toDestroy.Contains(obj))
            {
                _toDestroy.Add(obj);
            }
        }

        /// <summary>Runs the coroutine's first step at once; it goes on in the frames after.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>The method of that name declared on the type or a base script type that matches, or null.</summary>
        internal static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> match)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null && type != typeof(Behaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == name && match(m));
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>Calls the method; an exception it throws is logged, as the engine does.</summary>
        internal static object Invoke(object target, MethodInfo method, object[] arguments)
        {
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static void InContext(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static bool IsRunning(Behaviour behaviour) => !behaviour._destroyed && behaviour._awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        private static void Broadcast(string message)
        {
            foreach (Behaviour behaviour in _behaviours.ToArray().Where(b => IsRunning(b) && b._started))
            {
                Send(behaviour, message);
            }
        }

        private static object Send(Behaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = FindMethod(type, message, m => m.GetParameters().Length == 0);
                _messages[(type, message)] = method;
            }
            return method == null ? null : Invoke(behaviour, method, null);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._owner._destroyed || !coroutine._owner.gameObject.activeInHierarchy)
                {
                    coroutine._finished = true;
                    _coroutines.Remove(coroutine);
                    continue;
                }
                bool ready = coroutine._waitFor switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    AsyncOperation operation => !endOfFrame && operation.isDone,
                    Coroutine other => !endOfFrame && other._finished,
                    _ => !endOfFrame && coroutine._frame < FrameCount
                };
                if (ready)
                {
                    Step(coroutine);
                }
            }
        }

        /// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.</summary>
        private static void Step(Coroutine coroutine)
        {
            while (coroutine._stack.Count > 0)
            {
                IEnumerator top = coroutine._stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        coroutine._stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine._stack.Push(nested);
                    continue;
                }
                coroutine._waitFor = top.Current;
                coroutine._frame = FrameCount;
                return;
            }
            coroutine._finished = true;
            _coroutines.Remove(coroutine);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed || obj is Transform)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform._children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject._components.ToArray())
                {
                    DestroyNow(component);
                }
                gameObject.transform.SetParent(null, false);
                GameObject._all.Remove(gameObject);
            }
            if (obj is Behaviour behaviour)
            {
                if (behaviour._awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
                _behaviours.Remove(behaviour);
            }
            if (obj is Component removed)
            {
                removed.gameObject._components.Remove(removed);
            }
            obj._destroyed = true;
        }

        /// <summary>Sends awaited continuations to the main-thread queue.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainThread.Post(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
