/*
 * Wraps a two-argument callback while holding its target only weakly, so subscribing Handler does
 * not keep the target alive; once the target is collected, Handler does nothing.
 */
using System;
using System.Reflection;

namespace GALLANIX
{
    public sealed class WeakEventHandler<TEventArgs1, TEventArgs2>
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;

        public WeakEventHandler(Action<TEventArgs1, TEventArgs2> callback)
        {
            _method = callback.Method;
            _targetReference = new WeakReference(callback.Target);
        }

        public void Handler(TEventArgs1 e1, TEventArgs2 e2)
        {
            // A static callback has no target, so the weak reference holds null and the callback
            // is never invoked.
            object target = _targetReference.Target;
            if (target != null)
            {
                Action<TEventArgs1, TEventArgs2> callback = (Action<TEventArgs1, TEventArgs2>)Delegate.CreateDelegate(typeof(Action<TEventArgs1, TEventArgs2>), target, _method, true);
                if (callback != null)
                {
                    callback(e1, e2);
                }
            }
        }
    }
}
