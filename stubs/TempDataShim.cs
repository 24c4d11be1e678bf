// Temporary stand-in for the namespace UnityEngine.Networking, which AddLogCommand.cs names in a
// using directive; the Unity stand-in replaces it.
namespace UnityEngine.Networking
{
    /// <summary>
    /// Placeholder so that the namespace exists.
    /// </summary>
    public class TempDataShim
    {
    }
}
