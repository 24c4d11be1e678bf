// Stand-in for UnityEngine.Events: an event with three arguments and its listener type.
namespace UnityEngine.Events
{
    /// <summary>A listener of a three-argument event.</summary>
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>An event whose listeners are called in the order they were added.</summary>
    public abstract class UnityEvent<T0, T1, T2>
    {
        private UnityAction<T0, T1, T2> _calls;

        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            _calls += call;
        }

        internal void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            _calls?.Invoke(arg0, arg1, arg2);
        }
    }
}
