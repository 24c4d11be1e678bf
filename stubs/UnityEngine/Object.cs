// Stand-in for UnityEngine.Object, the base of every engine object: a name, deferred Destroy,
// Instantiate of a GameObject tree, FindObjectOfType, and Unity's rule that a destroyed object equals null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStub;

namespace UnityEngine
{
    /// <summary>Base of every engine object.</summary>
    public class Object
    {
        internal string _name = "";
        internal bool _destroyed;

        public string name => this is Component component ? component.gameObject._name : _name;

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                PlayerLoop.DestroyLater(obj);
            }
        }

        /// <summary>
        /// Clones a GameObject with its children and components (or the GameObject of a component) at the
        /// original's world place, without a parent. References inside the copied tree point at the copies.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, copies);
            copy._name = source._name + "(Clone)";
            if (source.transform.parent != null)
            {
                copy.transform.SetWorld(source.transform.World);
            }
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Value is MonoBehaviour))
            {
                for (Type type = pair.Value.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(pair.Value) is Object value && copies.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(pair.Value, mapped);
                        }
                    }
                }
            }
            foreach (Behaviour behaviour in copies.Values.OfType<Behaviour>())
            {
                PlayerLoop.Add(behaviour);
            }
            return (T)copies[original];
        }

        /// <summary>The first component of type T on an active GameObject, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject._all.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<T>().FirstOrDefault();
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source._name) { _active = source._active, _tag = source._tag };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform);
            foreach (Component component in source._components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.MemberwiseClone();
                clone._gameObject = copy;
                clone.OnCloned();
                copy._components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;

        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();
    }
}
