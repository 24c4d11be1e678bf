using UnityEngine;

/// <summary>
/// Finds what lies under the pointer (the first touch, else the mouse) as seen by the camera on the
/// GameObject of the given name, by casting a ray into the scene's colliders.
/// </summary>
public class ScreenTouchObjectHit
{
    private readonly string kameraObjektName;
    private Camera cam;
    private RaycastHit hit;

    public ScreenTouchObjectHit(string parKameraObjektName)
    {
        kameraObjektName = parKameraObjektName;
    }

    /// <summary>
    /// The camera is looked up on first use, as the owners create this before the scene is set up.
    /// </summary>
    public Camera GetCam()
    {
        if (cam == null)
        {
            cam = GameObject.Find(kameraObjektName).GetComponent<Camera>();
        }
        return cam;
    }

    public bool CheckIfRayHitSomething()
    {
        return Physics.Raycast(GetCam().ScreenPointToRay(zeigerPosition()), out hit);
    }

    /// <summary>
    /// The object hit by the last CheckIfRayHitSomething.
    /// </summary>
    public Transform GetHitTransform()
    {
        return hit.transform;
    }

    public bool CheckIfRayHitsThis(Transform parTransform)
    {
        return CheckIfRayHitSomething() && hit.transform == parTransform;
    }

    /// <summary>
    /// Whether the pointer lies in the part of the screen the camera draws.
    /// </summary>
    public bool ZeigerImBild()
    {
        Rect bild = GetCam().pixelRect;
        Vector3 zeiger = zeigerPosition();
        return zeiger.x >= bild.x && zeiger.x <= bild.x + bild.width && zeiger.y >= bild.y && zeiger.y <= bild.y + bild.height;
    }

    /// <summary>
    /// The point on the ice under the pointer, in the local space of the given field, for a camera
    /// that looks down onto the ice.
    /// </summary>
    public Vector3 GetPunktAufEis(Transform parFeld)
    {
        Vector3 welt = GetCam().ScreenToWorldPoint(zeigerPosition());
        return new Vector3(welt.x - parFeld.position.x, 0f, welt.z - parFeld.position.z);
    }

    private static Vector3 zeigerPosition()
    {
        if (Input.touchCount > 0)
        {
            Vector2 position = Input.GetTouch(0).position;
            return new Vector3(position.x, position.y, 0f);
        }
        return Input.mousePosition;
    }
}
