// TEMPORARY stand-in for the three UnityEngine types the Noesis stand-in needs, until the Unity
// stand-in (branch unity) is merged. Delete this file then.
namespace UnityEngine
{
    /// <summary>Temporary: base of scripts.</summary>
    public class MonoBehaviour
    {
    }

    /// <summary>Temporary: a texture.</summary>
    public class Texture
    {
    }

    /// <summary>Temporary: a 2D texture.</summary>
    public class Texture2D : Texture
    {
    }
}
