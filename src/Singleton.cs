using UnityEngine;

/// <summary>
/// Base of the scene components that exist once. Instance finds the component in the scene when first
/// asked, or creates a GameObject named after T that carries it, so Awake methods may ask for each
/// other's Instance in any order.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
