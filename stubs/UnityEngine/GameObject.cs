// Stand-in for UnityEngine.GameObject: a named node of the in-memory scene with its components,
// active state, Find by name or path, AddComponent (which wakes the component) and SendMessage by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStub;

namespace UnityEngine
{
    /// <summary>A node of the scene; its first component is always its Transform.</summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _all = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            _name = name;
            transform = new Transform { _gameObject = this };
            _components.Add(transform);
            _all.Add(this);
        }

        public Transform transform { get; }

        internal bool activeInHierarchy => _active && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Finds an active GameObject by name, or by a path of names ("A/B": a B under an A at any depth;
        /// a leading '/' anchors A at the root).
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            return _all.FirstOrDefault(g => g.activeInHierarchy && g.EndsWith(path, name.StartsWith("/")));
        }

        private bool EndsWith(string[] path, bool fromRoot)
        {
            Transform current = transform;
            for (int i = path.Length - 1; i >= 0; i--, current = current.parent)
            {
                if (current == null || current.gameObject._name != path[i])
                {
                    return false;
                }
            }
            return !fromRoot || current == null;
        }

        /// <summary>Activating wakes the components below that have not been awake yet.</summary>
        public void SetActive(bool value)
        {
            _active = value;
            if (activeInHierarchy)
            {
                foreach (Behaviour behaviour in GetComponentsInChildren<Behaviour>().Where(b => !b._awoken))
                {
                    PlayerLoop.Awake(behaviour);
                }
            }
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>Depth first, this object first; only active objects count.</summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => ActiveTree().SelectMany(g => g._components.OfType<T>()).ToArray();

        private IEnumerable<GameObject> ActiveTree()
        {
            if (!activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in transform._children.ToArray())
            {
                foreach (GameObject gameObject in child.gameObject.ActiveTree())
                {
                    yield return gameObject;
                }
            }
        }

        /// <summary>Adds a component; a behaviour gets Awake at once when this object is active.</summary>
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component._gameObject = this;
            _components.Add(component);
            if (component is Behaviour behaviour)
            {
                PlayerLoop.Add(behaviour);
            }
            return component;
        }

        /// <summary>
        /// Calls the method of that name on every MonoBehaviour of this object, with the value or with no
        /// argument, as the method takes it.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = PlayerLoop.FindMethod(behaviour.GetType(), methodName, m => m.GetParameters().Length == 0
                    || (m.GetParameters().Length == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))));
                if (method != null)
                {
                    received = true;
                    PlayerLoop.Invoke(behaviour, method, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    /// <summary>Whether SendMessage reports a message that no method received.</summary>
    public enum SendMessageOptions
    {
        RequireReceiver
    }
}
