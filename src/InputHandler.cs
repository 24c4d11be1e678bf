/*
 * Polls Unity's keyboard, mouse and touch input each frame and reduces each channel to one current
 * event, plus drag, move and zoom values that other scripts read through the getters. Nothing runs
 * until SetOn(true) and the matching SetListenTo call, and a channel that is not polled keeps its
 * last event. dragDistance and zoomValue are shared by all channels and are not cleared when an
 * event returns to NOTHING, so check the event before using them.
 */
using UnityEngine;

public class InputHandler : Singleton<InputHandler>
{
    TouchEvent currentTouchEvent;
    MouseEvent currentMouseEvent;
    KeyboardEvent currentKeyboardEvent;
	
	Vector2 dragDistance;
	Vector2 moveDistance;
	float zoomValue;
    
    bool listenToKeyboard;
    bool listenToMouse;
	bool listenToTouch;

    float inputZeit;
    float oldFingerDistance, newFingerDistance;
    Vector3 oldMousePosition;

    bool clickGesteStarted;
    float mouseEventTimer;

    bool zoomGestStarted;
	float tempVar;
	
	bool on;

    public new void Update()
    {
        if (on)
        {
            if (listenToKeyboard)
                checkKeyboardEvent();
            if (listenToMouse)
                checkMouseEvent();
            if (listenToTouch)
                checkTouchEvent();
        }
    }
    public void SetListenToKeyboard(bool par)
    {
        listenToKeyboard = par;
    }
    public void SetListenToMouse(bool par)
    {
        listenToMouse = par;
    }
    public void SetListenToTouch(bool par)
    {
        listenToTouch = par;
    }

    /// <summary>
    /// Maps one finger's phase to TAP, TAP_RELEASED, HOLD or DRAG; two fingers that both move form
    /// a pinch.
    /// </summary>
    void checkTouchEvent()
    {
        if (Input.touchCount == 1)
        {
            //Touch begin
            if (Input.GetTouch(0).phase == TouchPhase.Began)
                currentTouchEvent = TouchEvent.TAP;
            //Touch end
            else if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                currentTouchEvent = TouchEvent.TAP_RELEASED;
            //Touch gehalten
            else if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                currentTouchEvent = TouchEvent.HOLD;
            //Touch bewegt
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                currentTouchEvent = TouchEvent.DRAG;
                // deltaPosition is the finger's movement since the previous frame, in screen
                // pixels.
                dragDistance = Input.GetTouch(0).deltaPosition;
            }
            else
            {
                zoomGestStarted = false;
                currentTouchEvent = TouchEvent.NOTHING;
            }
        }
        else if (Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
        {
            // The first frame of a pinch only stores the finger distance and reports NOTHING; each
            // later frame reports ZOOM with the change since the last frame, e.g. 200 then 230
            // pixels gives zoomValue 30 and stores 230.
            if (!zoomGestStarted)
            {
                oldFingerDistance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                zoomGestStarted = true;
                currentTouchEvent = TouchEvent.NOTHING;
            }
            else
            {
                //Zoom Gesture
                newFingerDistance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                currentTouchEvent = TouchEvent.ZOOM;
                zoomValue = newFingerDistance - oldFingerDistance;
                oldFingerDistance = newFingerDistance;
            }
        }
        else
        {
            // Two fingers that are not both moving end the pinch, so the next pinch starts from a
            // fresh distance.
            if (Input.touchCount == 2)
                zoomGestStarted = false;
            currentTouchEvent = TouchEvent.NOTHING;
        }
    }

    /// <summary>
    /// The scroll wheel takes priority over the button for that frame; an axis value of 0.1 gives
    /// zoomValue 50.
    /// </summary>
    void checkMouseEvent()
    {
        //Mouse zoom
        if(Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            currentMouseEvent = MouseEvent.ZOOM;
            zoomValue = Input.GetAxis("Mouse ScrollWheel") * 500f;
        }

            
        else if (!clickGesteStarted)
        {
            // A left press starts a click gesture, resets the timer and records the press position
            // as the origin for a later drag.
            if (Input.GetMouseButtonDown(0))
            {
                clickGesteStarted = true;
                mouseEventTimer = 0;
                currentMouseEvent = MouseEvent.CLICK_STARTED;
                oldMousePosition = Input.mousePosition;
            }
			//Maus bewegt
            else
            {
				// Free movement fills moveDistance with X negated and leaves dragDistance alone.
				moveDistance.x = -Input.GetAxis("Mouse X");
				moveDistance.y = Input.GetAxis("Mouse Y");
				currentMouseEvent = MouseEvent.NOTHING;
            }
        }
        else
        {
            // Until release, the gesture counts as a click for 0.3 s and only then reports DRAG.
            mouseEventTimer += Time.deltaTime;
            //click finished
            if (Input.GetMouseButtonUp(0))
            {
                clickGesteStarted = false;
                currentMouseEvent = MouseEvent.CLICK_FINISHED;
            }
            else if (mouseEventTimer >= 0.3f)
            {
                currentMouseEvent = MouseEvent.DRAG;
                // Drag swaps axes and doubles them: 10 pixels right and 4 up since
                // oldMousePosition gives dragDistance (8, -20). oldMousePosition stays at the
                // press point until the first drag frame, so that frame carries all movement since
                // the press and later frames one frame each.
                dragDistance.y = -2*(Input.mousePosition.x - oldMousePosition.x);
                dragDistance.x = 2*(Input.mousePosition.y - oldMousePosition.y);
                oldMousePosition = Input.mousePosition;
            }
            else
                currentMouseEvent = MouseEvent.NOTHING;
        }
    }

    /// <summary>
    /// inputZeit is a cooldown: keys are read only once it exceeds 0.2 s, and frames in between
    /// report NOTHING while it grows by the frame time. The first matching key in the chain wins,
    /// so holding w and s gives FORWARD.
    /// </summary>
    void checkKeyboardEvent()
    {
        if (inputZeit > 0.2f)
        {
            if (Input.GetKey("1"))
            {
                currentKeyboardEvent = KeyboardEvent.Option_1;
                // Single-action keys reset the cooldown to 0, so a held key repeats only after
                // more than 0.2 s.
                inputZeit = 0f;
            }
            else if (Input.GetKey("2"))
            {
                currentKeyboardEvent = KeyboardEvent.Option_2;
                inputZeit = 0f;
            }
            else if (Input.GetKey("w"))
            {
                currentKeyboardEvent = KeyboardEvent.FORWARD;
                // Movement keys set 0.19, so one 0.016 s frame lifts it to 0.206 and a held key
                // fires every other frame.
                inputZeit = 0.19f;
            }	       
            else if (Input.GetKey("s"))
            {
                currentKeyboardEvent = KeyboardEvent.BACKWARDS;
                inputZeit = 0.19f;
            }	
            else if (Input.GetKey("a"))
            {
                currentKeyboardEvent = KeyboardEvent.LEFT;
                inputZeit = 0.19f;
            }	
            else if (Input.GetKey("d"))
            {
                currentKeyboardEvent = KeyboardEvent.RIGHT;
                inputZeit = 0.19f;
            }	
            else if (Input.GetKey("z") || Input.GetKey("y"))
            {
                currentKeyboardEvent = KeyboardEvent.UP;
                inputZeit = 0.19f;
            }	
            else if (Input.GetKey("x"))
            {
                currentKeyboardEvent = KeyboardEvent.DOWN;
                inputZeit = 0.19f;
            }
            else if (Input.GetKey("f"))
            {
                currentKeyboardEvent = KeyboardEvent.FREE_FLY_MODE;
                inputZeit = 0f;
            }
            else if (Input.GetKey("h"))
            {
                currentKeyboardEvent = KeyboardEvent.HIDE_GUI;
                inputZeit = 0f;
            }
            else if (Input.GetKey(KeyCode.Space))
            {
                currentKeyboardEvent = KeyboardEvent.PLAY;
                inputZeit = 0f;
            }      
            else if (Input.GetKey("r"))
            {
                currentKeyboardEvent = KeyboardEvent.REWIND;
                inputZeit = 0f;
            }
            else if (Input.GetKey("up"))
            {
                currentKeyboardEvent = KeyboardEvent.ZOOM;
				// The up and down arrows report ZOOM with a fixed step of 25 either way.
				zoomValue = 25;
                inputZeit = 0.19f;
            }
            else if (Input.GetKey("down"))
            {
                currentKeyboardEvent = KeyboardEvent.ZOOM;
				zoomValue = -25;
                inputZeit = 0.19f;
            }
            else if (Input.GetKey("left"))
            {
                currentKeyboardEvent = KeyboardEvent.DRAG;
				// Left and right set only dragDistance.y; x keeps whatever the last mouse or touch
				// drag wrote.
				dragDistance.y = -5;
                inputZeit = 0.19f;
            }
            else if (Input.GetKey("right"))
            {
                currentKeyboardEvent = KeyboardEvent.DRAG;
				dragDistance.y = 5;
                inputZeit = 0.19f;
            }
        
            else
                currentKeyboardEvent = KeyboardEvent.NOTHING;
        }
        else
        {
            inputZeit += Time.deltaTime;
            currentKeyboardEvent = KeyboardEvent.NOTHING;
        }
    }

    void ButtonGeklickt()
    {
        print("hier");
    }

    public TouchEvent GetCurrentTouchEvent()
    {
        return currentTouchEvent;
    }
    public MouseEvent GetCurrentMouseEvent()
    {
        return currentMouseEvent;
    }
    public KeyboardEvent GetCurrentKeyboardEvent()
    {
        return currentKeyboardEvent;
    }
    public Vector2 GetDragDistance()
    {
        return dragDistance;
    }
	public Vector2 GetMouseMoveDistance()
	{
		return moveDistance;
	}
    public float GetZoomValue()
    {
        return zoomValue;
    }
    /// <summary>
    /// Overrides the touch event until the next checkTouchEvent writes one, so reads in between see
    /// NOTHING.
    /// </summary>
    public void SetTouchEventToNothing()
    {
        currentTouchEvent = TouchEvent.NOTHING;
    }
	
	public void SetOn(bool par)
	{
		on = par;
	}
}
