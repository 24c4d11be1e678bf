/*
 * Hides this object's renderer at start, then removes only this component.
 */
using UnityEngine;

public class RemoveRenderInStart : MonoBehaviour
{
    void Start()
    {
        GetComponent<Renderer>().enabled = false;
        Destroy(this);
    }
}
