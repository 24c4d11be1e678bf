/*
 * While on, each touch or mouse drag frame turns transformToRotate about y toward the pointer. The
 * angle is measured in the x-z plane from this object, and this object is given the opposite
 * heading. The pointer is mapped to world space through the TaktikCam camera, and the heading
 * comes from an arctangent in each quadrant. Headings within 10 degrees of a multiple of 90 snap
 * onto it.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Transform transformToRotate;
    /// <summary>
    /// Converts the radian result of Mathf.Atan to degrees.
    /// </summary>
    const float radGrad = 180f / Mathf.PI;
    bool on;

    InputHandler inputScript;
    Vector3 rotation;

    Camera taktikCam;

    Vector3 mousePoint;

    float gegenKathete;
    float anKathete;
    float alpha;

    void Start()
    {
        inputScript = Singleton<InputHandler>.Instance;
        // The x and z angles read here are reused on every update for both transforms; only y is
        // recomputed.
        rotation = transform.localEulerAngles;
        // Needs an object named Kameras with a TaktikCam child holding a Camera when Start runs.
        taktikCam = GameObject.Find("Kameras").transform.Find("TaktikCam").GetComponent<Camera>();
    }



    void Update()
    {
        if (on)
        {
            if (inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG || inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG)
            {
                mousePoint = taktikCam.ScreenToWorldPoint(Input.mousePosition);
                // A pointer straight toward smaller z gives 0, toward smaller x gives 90, toward
                // larger z gives 180 and toward larger x gives 270. An offset of -1 in x and -1 in
                // z gives atan(1/1) = 45. The same offsets with x at +1 give 270 + 45 = 315.
                if (mousePoint.z < transform.position.z)
                {//Vorne
                    if (mousePoint.x < transform.position.x)//LHS
                    {
                        gegenKathete = transform.position.x - mousePoint.x;
                        anKathete = transform.position.z - mousePoint.z;
                        alpha = radGrad * Mathf.Atan(gegenKathete / anKathete);
                        rotation.y = alpha;
                    }
                    else if (mousePoint.x > transform.position.x)//RHS
                    {
                        gegenKathete = transform.position.z - mousePoint.z;
                        anKathete = mousePoint.x - transform.position.x;
                        alpha = radGrad * Mathf.Atan(gegenKathete / anKathete);
                        rotation.y = 270 + alpha;
                    }
                    else//M
                    {
                        rotation.y = 0;
                    }
                }
                else if (mousePoint.z > transform.position.z)
                {//hinten
                    if (mousePoint.x < transform.position.x)//LHS
                    {
                        gegenKathete = mousePoint.z - transform.position.z;
                        anKathete = transform.position.x - mousePoint.x;
                        alpha = radGrad * Mathf.Atan(gegenKathete / anKathete);
                        rotation.y = 90 + alpha;
                    }
                    else if (mousePoint.x > transform.position.x)//RHS
                    {
                        gegenKathete = mousePoint.x - transform.position.x;
                        anKathete = mousePoint.z - transform.position.z;
                        alpha = radGrad * Mathf.Atan(gegenKathete / anKathete);
                        rotation.y = 180 + alpha;

                    }
                    else//M
                    {
                        rotation.y = 180;
                    }
                }
                else if (mousePoint.x > transform.position.x)
                {
                    rotation.y = 270;
                }
                else if (mousePoint.x < transform.position.x)
                {
                    rotation.y = 90;
                }
                else
                {
                    // A pointer exactly on this object's x and z falls back to 180.
                    rotation.y = 180;
                }
                
                // A remainder below 10 rounds down and one above 80 rounds up to a multiple of 90.
                // For example, 5 becomes 0, 87 becomes 90 and 355 becomes 360; exact multiples
                // stay.
                if (rotation.y % 90 < 10 && rotation.y % 90 > 0)
                {
                    rotation.y = 90 * Mathf.Floor(rotation.y / 90);
                }
                else if (rotation.y % 90 < -80 && rotation.y % 90 > -90)
                {
                    rotation.y = 90 * Mathf.Floor(rotation.y / 90);
                }
                else if (rotation.y % 90 > 80 && rotation.y % 90 < 90)
                {
                    rotation.y = 90 * Mathf.Ceil(rotation.y / 90);
                }
                else if (rotation.y % 90 > -10 && rotation.y % 90 < 0)
                {
                    rotation.y = 90 * Mathf.Ceil(rotation.y / 90);
                }

                transformToRotate.localEulerAngles = rotation;
                // Adding 180 does not build up across frames, because every branch above reassigns
                // rotation.y.
                rotation.y += 180;
                transform.localEulerAngles = rotation;
            }
        }
    }

    public void SetOn(bool par)
    {
        // The Hook child is recoloured with 1 when switching on and 2 when switching off.
        if (par)
        {
            transform.Find("Hook").GetComponent<ColorSetter>().SetUnitySpriteColor(1);
        }
        else
        {
            transform.Find("Hook").GetComponent<ColorSetter>().SetUnitySpriteColor(2);
        }
        on = par;
    }
}
