using UnityEngine;

namespace TELTALIA
{
    /// <summary>
    /// Facts about the device the application runs on.
    /// </summary>
    public class ApplicationUtility
    {
        public bool IsConnectionAviable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
