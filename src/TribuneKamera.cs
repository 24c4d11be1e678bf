/*
 * Drives the stand camera's position, yaw, pitch and field of view while it is on. Input methods
 * write targets (newPos, newRot, newZoom, newSpeed), and Update eases the smoothed copies toward
 * them before applying them to the transform and Camera. In gesture mode a drag pans along x until
 * the clamp pins the camera to a lower corner, where dragging turns it up to 90 degrees; hinterTor
 * and links then move panning onto z. Two keyboard-and-mouse free-fly modes ignore those bounds,
 * and turning off or leaving free flight restores the start pose from Start.
 */
using UnityEngine;

public class TribuneKamera : Singleton<TribuneKamera>
{
    /// <summary>
    /// Set in Start. Zoom speed, drag speed and damping depend on the build type; flySpeed is the
    /// same for both.
    /// </summary>
    float zoomSpeed;
    float newZoom;
    float dragSpeed;
    float flySpeed;

    /// <summary>
    /// Targets written by the input methods; Update moves the visible camera toward these rather
    /// than onto them.
    /// </summary>
    Vector3 newPos;
    Vector3 newRot;

    bool on;
    bool freeFlyModeOn;

    bool directionalFly;

    /// <summary>
    /// Captured once in Start; startPos is the clamped position, not necessarily where the camera
    /// was placed.
    /// </summary>
    float startZoom;
    Vector3 startPos;
    Vector3 startRot;

    /// <summary>
    /// hinterTor becomes true when a corner turn hits its 90 degree stop, and links records which
    /// corner; together they pick the axis and sign of drag panning.
    /// </summary>
    bool hinterTor;
    bool links;

    bool iosBuild;

    float damping;

    /// <summary>
    /// Smoothed current values that Update applies. setCornerNets reads tempPosition, so net
    /// visibility follows the eased position rather than the target.
    /// </summary>
    Vector3 tempPosition;
    Vector3 tempRotation;
    Vector3 newSpeed;
    Vector3 tempSpeed;
    Vector3 forCalculation;
    float tempZoom;

    InputHandler inputScript;
    Transform netLeftUp;
    Transform netLeftMiddle;
    Transform netLeftDown;
    Transform netRightUp;
    Transform netRightMiddle;
    Transform netRightDown;

    /// <summary>
    /// Cached visibility of each net, all assumed visible at first; renderers are touched only when
    /// a request differs from this cache.
    /// </summary>
    bool leftUpActive = true;
    bool leftMiddleActive = true;
    bool leftSponsorActive = true;
    bool leftDownActive = true;
    bool rightUpActive = true;
    bool rightMiddleActive = true;
    bool rightSponsorActive = true;
    bool rightDownActive = true;

    void Start()
    {
        // Paths are resolved from the camera's grandparent, and each net needs a MeshRenderer or a
        // SpriteRenderer for activateOrDeactivateRenderer.
        netLeftUp = transform.parent.parent.Find("StadionAlles/Konstruktion/NetzKonstruktionen/Netz_LeftUp");
        netLeftDown = transform.parent.parent.Find("StadionAlles/Konstruktion/NetzKonstruktionen/Netz_LeftDown");
        netLeftMiddle = transform.parent.parent.Find("StadionAlles/Konstruktion/NetzKonstruktionen/Netz_LeftMiddle");

        netRightUp = transform.parent.parent.Find("StadionAlles/Konstruktion/NetzKonstruktionen/Netz_RightUp");
        netRightDown = transform.parent.parent.Find("StadionAlles/Konstruktion/NetzKonstruktionen/Netz_RightDown");
        netRightMiddle = transform.parent.parent.Find("StadionAlles/Konstruktion/NetzKonstruktionen/Netz_RightMiddle");
        inputScript = Singleton<InputHandler>.Instance;

        // Tablet and phone builds read the horizontal drag component and get faster zoom, drag and
        // easing.
        iosBuild = Singleton<AppLogic>.Instance.GetTabletOrPhoneBuild();

        if (iosBuild)
        {
            zoomSpeed = 0.08f;
            dragSpeed = 0.05f;
            damping = 9f;
        }
        else
        {
            zoomSpeed = 0.03f;
            dragSpeed = 0.04f;
            damping = 5f;
        }
        flySpeed = 0.1f;

        // Clamping before storing startPos keeps every reset inside the pan bounds; a camera
        // placed at x = 50 starts and resets at x = 37.5.
        newPos = transform.position;
        keepCameraNewPosInBounds();

        startPos = newPos;
        startRot = transform.localEulerAngles;
        startZoom = GetComponent<Camera>().fieldOfView;

        // Turning off seeds the target and smoothed fields from the start pose, so a later
        // SetOn(true) does not ease from zero values such as a zero field of view.
        SetOn(false);
    }

    /// <summary>
    /// Nothing moves while off. Each branch reads input into the targets, then eases toward them.
    /// With damping 5 at 60 frames per second the Lerp factor is about 0.083, so about 8 percent of
    /// the remaining gap closes per frame. Lerp clamps the factor at 1 on frames longer than 0.2
    /// seconds.
    /// </summary>
    void Update()
    {
        if (on)
        {
            if (freeFlyModeOn)
            {
                if (directionalFly)
                {
                    checkFreeFlyDirectionalInputs();

                    tempRotation.x = Mathf.Lerp(tempRotation.x, newRot.x, Time.deltaTime * damping);
                    tempRotation.y = Mathf.Lerp(tempRotation.y, newRot.y, Time.deltaTime * damping);

                    transform.localEulerAngles = tempRotation;
                    // Speeds are added to the position once per frame and are not scaled by
                    // Time.deltaTime.
                    tempSpeed.z = Mathf.Lerp(tempSpeed.z, newSpeed.z, Time.deltaTime * damping);
                    // Forward is flattened to the horizontal plane, so forward and backward keys
                    // never change height; height comes only from the vertical speed below.
                    forCalculation = transform.forward;
                    forCalculation.y = 0;
                    transform.position += forCalculation * tempSpeed.z;

                    tempSpeed.x = Mathf.Lerp(tempSpeed.x, newSpeed.x, Time.deltaTime * damping);
                    transform.position += transform.right * tempSpeed.x;

                    tempSpeed.y = Mathf.Lerp(tempSpeed.y, newSpeed.y, Time.deltaTime * damping);
                    // forCalculation is reused as a pure world-up offset, which is why x and z are
                    // cleared.
                    forCalculation.x = 0;
                    forCalculation.y = tempSpeed.y;
                    forCalculation.z = 0;
                    transform.position += forCalculation;
                }
                else
                {
                    checkFreeFlyInputs();

                    // Positional free flight eases all three axes and applies no bounds.
                    tempPosition.x = Mathf.Lerp(tempPosition.x, newPos.x, Time.deltaTime * damping);
                    tempPosition.z = Mathf.Lerp(tempPosition.z, newPos.z, Time.deltaTime * damping);
                    tempPosition.y = Mathf.Lerp(tempPosition.y, newPos.y, Time.deltaTime * damping);

                    transform.position = tempPosition;

                    tempRotation.x = Mathf.Lerp(tempRotation.x, newRot.x, Time.deltaTime * damping);
                    tempRotation.y = Mathf.Lerp(tempRotation.y, newRot.y, Time.deltaTime * damping);

                    transform.localEulerAngles = tempRotation;
                }

            }
            else
            {
                checkGestures();

                // Only x and z are eased here; height stays at tempPosition.y, which SetToStartPos
                // took from the start pose.
                tempPosition.x = Mathf.Lerp(tempPosition.x, newPos.x, Time.deltaTime * damping);
                tempPosition.z = Mathf.Lerp(tempPosition.z, newPos.z, Time.deltaTime * damping);

                transform.position = tempPosition;

                // Only yaw is eased; pitch stays at the value held in tempRotation.x.
                tempRotation.y = Mathf.Lerp(tempRotation.y, newRot.y, Time.deltaTime * damping);

                transform.localEulerAngles = tempRotation;

                tempZoom = Mathf.Lerp(tempZoom, newZoom, Time.deltaTime * damping);

                GetComponent<Camera>().fieldOfView = tempZoom;
            }
        }
    }

    /// <summary>
    /// Each frame a direction is reported adds flySpeed to that axis's target speed, so speed ramps
    /// up; 10 frames of FORWARD give newSpeed.z = 1. Any other event resets that axis to 0. If the
    /// handler reports the same event for every call in a frame, at most one axis keeps a non-zero
    /// target.
    /// </summary>
    void checkFreeFlyDirectionalInputs()
    {
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.LEFT)
        {
            newSpeed.x -= flySpeed;
        }
        else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.RIGHT)
        {
            newSpeed.x += flySpeed;
        }
        else
        {
            newSpeed.x = 0;
        }
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.FORWARD)
        {
            newSpeed.z += flySpeed;
        }
        else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.BACKWARDS)
        {
            newSpeed.z -= flySpeed;
        }
        else
        {
            newSpeed.z = 0;
        }
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.UP)
        {
            newSpeed.y += flySpeed;
        }
        else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.DOWN)
        {
            newSpeed.y -= flySpeed;
        }
        else
        {
            newSpeed.y = 0;
        }
        // Mouse movement is subtracted from the target pitch and yaw each frame, with no limit on
        // either angle.
        newRot.x = newRot.x - inputScript.GetMouseMoveDistance().y;
        newRot.y = newRot.y - inputScript.GetMouseMoveDistance().x;
    }

    /// <summary>
    /// Moves the target along world axes, not along the camera's facing, by flySpeed per reported
    /// frame. For example, 60 frames of FORWARD raise newPos.z by 6.
    /// </summary>
    void checkFreeFlyInputs()
    {
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.LEFT)
        {
            newPos.x -= flySpeed;
        }
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.RIGHT)
        {
            newPos.x += flySpeed;
        }
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.FORWARD)
        {
            newPos.z += flySpeed;
        }
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.BACKWARDS)
        {
            newPos.z -= flySpeed;
        }
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.UP)
        {
            newPos.y += flySpeed;
        }
        if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.DOWN)
        {
            newPos.y -= flySpeed;
        }
        newRot.x = newRot.x - inputScript.GetMouseMoveDistance().y;
        newRot.y = newRot.y - inputScript.GetMouseMoveDistance().x;
    }

    void checkGestures()
    {
        // Gestures are ignored while PlayAnimationLogic does not allow them. Zoom wins over drag
        // when both are reported.
        if (Singleton<PlayAnimationLogic>.Instance.GetGesturesAllowed())
        {
            if (inputScript.GetCurrentTouchEvent() == TouchEvent.ZOOM || inputScript.GetCurrentMouseEvent() == MouseEvent.ZOOM || inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.ZOOM)
            {
                getCameras_NewZoom();
            }
            else if (inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG || inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG || inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.DRAG)
            {
                // Panning runs first and clamps newPos, so the rotation step sees exact corner
                // values in the same frame the clamp reaches them.
                getCameras_NewPosition();
                getCameras_NewRotation();
                setCornerNets();
            }
        }
    }

    /// <summary>
    /// Picks the corner nets to show from bands of the eased x position; the two outer bands also
    /// check whether z is above -15. At x = -35, z = -10 every left net and the left sponsor hide
    /// while the right side shows. Shown sponsor nets follow CreatorControl.GetSponsor3set.
    /// Positions exactly at ±18 or ±30, or at or beyond ±40, match no branch and leave the cache
    /// unchanged.
    /// </summary>
    void setCornerNets()
    {
        if (Singleton<PlayAnimationGUI>.Instance.GetStadiumOn())
        {
            if (tempPosition.x < -30 && tempPosition.x > -40 && tempPosition.z > -15)
            {//Kamera links unten etwa
                leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, false);
                leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, false);
                leftSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links"), leftSponsorActive, false);
                leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, false);

                rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, true);
                rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, true);
                rightSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts"), rightSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, true);
            }
            else if (tempPosition.x < -30 && tempPosition.x > -40)
            {//Kamera links etwa
                leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, true);
                leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, false);
                leftSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links"), leftSponsorActive, false);
                leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, false);

                rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, true);
                rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, true);
                rightSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts"), rightSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, true);
            }
            else if (tempPosition.x < -18 && tempPosition.x > -30)
            {//Kamera etwas links
                leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, true);
                leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, true);
                leftSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links"), leftSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, false);

                rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, true);
                rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, true);
                rightSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts"), rightSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, true);
            }
            else if (tempPosition.x > -18 && tempPosition.x < 18)
            {//Kamera mitte
                leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, true);
                leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, true);
                leftSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links"), leftSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, true);

                rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, true);
                rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, true);
                rightSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts"), rightSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, true);
            }
            else if (tempPosition.x > 18 && tempPosition.x < 30)
            {//Kamera etwas rechts
                leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, true);
                leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, true);
                leftSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links"), leftSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, true);

                rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, true);
                rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, true);
                rightSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts"), rightSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, false);
            }
            else if (tempPosition.x > 30 && tempPosition.x < 40 && tempPosition.z > -15)
            {//Kamera rechts unten etwa
                leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, true);
                leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, true);
                leftSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links"), leftSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, true);

                rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, false);
                rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, false);
                rightSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts"), rightSponsorActive, false);
                rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, false);
            }
            else if (tempPosition.x > 30 && tempPosition.x < 40)
            {//Kamera rechts etwa
                leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, true);
                leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, true);
                leftSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links"), leftSponsorActive, Singleton<CreatorControl>.Instance.GetSponsor3set());
                leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, true);

                rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, true);
                rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, false);
                rightSponsorActive = activateOrDeactivateRenderer(Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts"), rightSponsorActive, false);
                rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, false);
            }
        }
    }

    /// <summary>
    /// Returns activateIt in every case, so callers store the request as the new cache. A
    /// MeshRenderer is used when present, otherwise a SpriteRenderer is expected.
    /// </summary>
    bool activateOrDeactivateRenderer(Transform par, bool isActive, bool activateIt)
    {
        if (isActive != activateIt)
        {
            if (activateIt)
            {
                if (par.GetComponent<MeshRenderer>() != null)
                {
                    if (!par.GetComponent<MeshRenderer>().enabled)
                    {
                        par.GetComponent<MeshRenderer>().enabled = true;
                    }
                }
                else
                {
                    if (!par.GetComponent<SpriteRenderer>().enabled)
                    {
                        par.GetComponent<SpriteRenderer>().enabled = true;
                    }
                }
            }
            else
            {
                if (par.GetComponent<MeshRenderer>() != null)
                {
                    if (par.GetComponent<MeshRenderer>().enabled)
                    {
                        par.GetComponent<MeshRenderer>().enabled = false;
                    }
                }
                else
                {
                    if (par.GetComponent<SpriteRenderer>().enabled)
                    {
                        par.GetComponent<SpriteRenderer>().enabled = false;
                    }
                }
            }
        }
        return activateIt;
    }

    /// <summary>
    /// With true, all six nets are switched on, then setCornerNets hides those the current position
    /// calls for. With false, all six are hidden. The sponsor nets are set only through
    /// setCornerNets, and only when the stadium is on.
    /// </summary>
    public void ResetCornerNets(bool par)
    {
        if (par)
        {
            leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, true);
            leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, true);
            leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, true);

            rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, true);
            rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, true);
            rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, true);
            setCornerNets();
        }
        else
        {
            leftUpActive = activateOrDeactivateRenderer(netLeftUp, leftUpActive, false);
            leftMiddleActive = activateOrDeactivateRenderer(netLeftMiddle, leftMiddleActive, false);
            leftDownActive = activateOrDeactivateRenderer(netLeftDown, leftDownActive, false);

            rightUpActive = activateOrDeactivateRenderer(netRightUp, rightUpActive, false);
            rightMiddleActive = activateOrDeactivateRenderer(netRightMiddle, rightMiddleActive, false);
            rightDownActive = activateOrDeactivateRenderer(netRightDown, rightDownActive, false);
        }
    }

    /// <summary>
    /// Pans only when yaw sits exactly on a stop: 0 in front, 90 behind the left goal, -90 behind
    /// the right goal. Exact float comparison works because getCameras_NewRotation clamps to those
    /// literal values, so there is no panning mid-turn. Behind a goal the pan runs along z,
    /// otherwise along x.
    /// </summary>
    void getCameras_NewPosition()
    {
        if (hinterTor)
        {
            if (links)
            {
                if (newRot.y == 90f)
                {
                    if (iosBuild)
                    {
                        newPos.z -= -inputScript.GetDragDistance().x * dragSpeed;
                    }
                    else
                    {
                        // A non-tablet drag of y = 100 with dragSpeed 0.04 lowers newPos.z by 4;
                        // the right goal adds instead.
                        newPos.z -= inputScript.GetDragDistance().y * dragSpeed;//Stadion // Links // Kamera oben
                    }

                }
            }
            else
            {
                if (newRot.y == -90f)
                {
                    if (iosBuild)
                    {
                        newPos.z += -inputScript.GetDragDistance().x * dragSpeed;
                    }
                    else
                    {
                        newPos.z += inputScript.GetDragDistance().y * dragSpeed;//Stadion // Rechts // Kamera oben
                    }

                }
            }
        }
        else
        {
            if (newRot.y == 0f)
            {
                if (iosBuild)
                {
                    newPos.x += -inputScript.GetDragDistance().x * dragSpeed;
                }
                else
                {
                    newPos.x += inputScript.GetDragDistance().y * dragSpeed;//Kamera Mitte
                }
            }
        }
        // Clamping after every pan pins newPos to the corner values that allow rotation. Behind a
        // goal it also pins z back to -22.5, where rotation resumes.
        keepCameraNewPosInBounds();
    }

    /// <summary>
    /// Turns only while newPos is exactly at a lower corner (x = ±37.5, z = -22.5). The left corner
    /// keeps yaw in [0, 90] and the right in [-90, 0]. Reaching the outer stop sets hinterTor, so
    /// panning moves along z, and returning to 0 clears it. Between the stops hinterTor keeps its
    /// previous value.
    /// </summary>
    void getCameras_NewRotation()
    {
        if (newPos.x == -37.5f && newPos.z == -22.5f)
        {//Kamera links unten
            links = true;
            if (iosBuild)
            {
                newRot.y -= -inputScript.GetDragDistance().x * dragSpeed * 8;
            }
            else
            {
                // A non-tablet build turns 0.08 degrees per unit of drag, so a drag of y = -500
                // adds 40 degrees. Tablet and phone builds turn 0.4 degrees per unit.
                newRot.y -= inputScript.GetDragDistance().y * dragSpeed * 2;
            }

            if (newRot.y > 90)
            {
                newRot.y = 90;
                hinterTor = true;
            }
            else if (newRot.y < 0)
            {
                newRot.y = 0;
                hinterTor = false;
            }
        }
        else if (newPos.x == 37.5f && newPos.z == -22.5f)
        {//Kamera rechts unten
            links = false;
            if (iosBuild)
            {
                newRot.y -= -inputScript.GetDragDistance().x * dragSpeed * 8;
            }
            else
            {
                newRot.y -= inputScript.GetDragDistance().y * dragSpeed * 2;//rechts rein und rausgucken
            }

            if (newRot.y < -90)
            {
                newRot.y = -90;
                hinterTor = true;
            }
            else if (newRot.y > 0)
            {
                newRot.y = 0;
                hinterTor = false;
            }
        }
    }

    /// <summary>
    /// The field of view shrinks as the zoom value grows; a zoom value of 100 on a non-tablet build
    /// lowers the target by 3 degrees. The result is held between 52.5 and 100.
    /// </summary>
    void getCameras_NewZoom()
    {
        newZoom -= inputScript.GetZoomValue() * zoomSpeed;
        if (newZoom < 52.5f)
        {
            newZoom = 52.5f;
        }
        else if (newZoom > 100f)
        {
            newZoom = 100f;
        }
    }

    /// <summary>
    /// Limits x to [-37.5, 37.5] and z to [-22.5, 15]; height is not limited. Free-fly modes never
    /// call this.
    /// </summary>
    void keepCameraNewPosInBounds()
    {
        //X Wert
        if (newPos.x > 37.5f)
        {
            newPos.x = 37.5f;
        }
        else if (newPos.x < -37.5f)
        {
            newPos.x = -37.5f;
        }
        //Z Wert
        if (newPos.z > 15f)
        {
            newPos.z = 15f;
        }
        else if (newPos.z < -22.5f)
        {
            newPos.z = -22.5f;
        }
    }

    /// <summary>
    /// Chained assignments set target, smoothed and actual values together, so the next frame has
    /// no gap to ease.
    /// </summary>
    public void SetToStartPos()
    {
        newPos = tempPosition = transform.position = startPos;
        newRot = tempRotation = transform.localEulerAngles = startRot;
        newZoom = tempZoom = GetComponent<Camera>().fieldOfView = startZoom;
    }

    /// <summary>
    /// Does nothing while off. Seeding targets from the current transform and zeroing the speeds
    /// stops the camera from jumping or drifting when free flight starts.
    /// </summary>
    public void ActivateFreeFlyMode(bool parDirecionalFly)
    {
        if (on)
        {
            freeFlyModeOn = true;
            print("freeFlyOn");
            if (parDirecionalFly)
            {
                directionalFly = true;
            }
            else
            {
                directionalFly = false;
            }

            tempPosition = transform.position;
            newPos = tempPosition;
            tempRotation = transform.localEulerAngles;
            newRot = tempRotation;
            newSpeed.x = 0;
            newSpeed.y = 0;
            newSpeed.z = 0;
            tempSpeed = newSpeed;//Init with speed = 0
        }
    }

    /// <summary>
    /// Snaps back to the start pose and clears hinterTor so drag panning uses the x axis again.
    /// </summary>
    public void DeactivateFreeFlyMode()
    {
        freeFlyModeOn = false;
        print("freeFlyOff");

        SetToStartPos();
        hinterTor = false;
    }

    public bool GetFreeFlyModeOn()
    {
        return freeFlyModeOn;
    }

    /// <summary>
    /// Turning on only enables the Camera and Update; the state from the last turn-off is kept.
    /// Turning off resets the pose and leaves free flight. When the stadium is shown, it also
    /// re-evaluates the corner nets for the start position.
    /// </summary>
    public void SetOn(bool par)
    {
        if (par)//it is turning on (true)
        {
            on = true;
            GetComponent<Camera>().enabled = true;
        }
        else//it is turning off (false)
        {
            SetToStartPos();
            hinterTor = false;
            on = false;
            freeFlyModeOn = false;
            GetComponent<Camera>().enabled = false;

            if (Singleton<PlayAnimationGUI>.Instance.GetStadiumOn())
            {
                ResetCornerNets(true);
            }
        }
    }
}
