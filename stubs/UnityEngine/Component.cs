// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (scripts whose Awake, Start, Update,
// LateUpdate and OnDestroy the player loop calls), with coroutines and the yield instructions they wait on.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityStub;

namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public string tag => _gameObject._tag;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        /// <summary>Called on a copy made by Instantiate, to part it from the original's own state.</summary>
        internal virtual void OnCloned()
        {
        }
    }

    /// <summary>A component that can be enabled; the player loop calls its Update while it is.</summary>
    public class Behaviour : Component
    {
        internal bool _awoken;
        internal bool _started;

        public bool enabled { get; set; } = true;

        internal override void OnCloned()
        {
            _awoken = false;
            _started = false;
        }
    }

    /// <summary>Base of the scripts.</summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        /// <summary>Starts the IEnumerator method of that name, called with the value.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = PlayerLoop.FindMethod(GetType(), methodName, m => m.GetParameters().Length == 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)method.Invoke(this, new[] { value }));
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>Base of what a coroutine may yield to wait.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>An operation that finishes in the background; a coroutine that yields it waits for it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => Done;

        internal virtual bool Done => true;
    }

    /// <summary>A running coroutine: a stack of iterators, the innermost on top.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitFor;
        internal int _frame;
        internal bool _finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }
    }

    /// <summary>Marks a private field that the scene sets.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute
    {
    }
}
