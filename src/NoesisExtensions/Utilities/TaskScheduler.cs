using System;
using UnityEngine;

namespace NoesisExtensions.Utilities
{
    /// <summary>
    /// Gives UI controls, which are not scene components, a call every frame: OnUpdate is raised
    /// from Update.
    /// </summary>
    public class TaskScheduler : MonoBehaviour
    {
        public event Action OnUpdate;

        void Update()
        {
            OnUpdate?.Invoke();
        }
    }
}
