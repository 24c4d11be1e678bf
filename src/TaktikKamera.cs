/*
 * Drives the tactics board's overhead camera. SetView places and rotates the camera for a preset,
 * highlights the matching button graphic, moves the touch-blocking objects and tells
 * SpielfeldLogik which way to orient players and drawing handles. Only the mobile landscape preset
 * enables gestures. While SetOn has the camera on, Update then turns zoom and drag input into
 * clamped targets and eases the camera's x, z and orthographic size toward them.
 */
using UnityEngine;

public class TaktikKamera : Singleton<TaktikKamera>
{
	//KameraSetUpVariablen
	private float damping = 9f;
	/// <summary>
	/// SetView only rewrites startPos.x and startRot.y, so y stays 30 and z stays 0, and the Euler
	/// x of 90 points the camera straight down.
	/// </summary>
	private Vector3 startPos = new Vector3(0f, 30f, 0f);
	private Vector3 startRot = new Vector3(90f, 0f, 0f);
	private CameraSetting current2Dview;

	//References to 3D objects
	public GameObject BlockTouch1;
	public GameObject BlockTouch2;
	public GameObject ButtonDefaultGraphic;
	public GameObject ButtonHalfIceDefGraphic;
	public GameObject ButtonHalfIceOffGraphic;
	public GameObject ButtonPeriodDefGraphic;
	public GameObject ButtonPeriodNeutGraphic;
	public GameObject ButtonPeriodOffGraphic;

	// Temps und sonstige variablen
	private Camera cam;
	private InputHandler inputScript;

	/// <summary>
	/// tempZoom and tempPosition hold the eased current values, while newZoom and newPos are the
	/// targets that input moves.
	/// </summary>
	private float tempZoom, zoomSpeed, newZoom, dragSpeed;
	private Vector3 tempPosition, newPos;
	private bool iPhoneGesturesOn, iosBuild, on;

	// Use this for initialization
	void Start ()
	{
		cam = GetComponent<Camera>();

		inputScript = Singleton<InputHandler>.Instance;

		// Tablet or phone builds zoom and pan faster per input unit: 0.08 and 0.05, against 0.03
		// and 0.04.
		iosBuild = Singleton<AppLogic>.Instance.GetTabletOrPhoneBuild();
		if (iosBuild)
		{
			zoomSpeed = 0.08f;
			dragSpeed = 0.05f;
		}
		else
		{
			zoomSpeed = 0.03f;
			dragSpeed = 0.04f;
		}

	}

	void Update ()
	{
		if (on)
		{
			if (iPhoneGesturesOn)
			{
				checkPhoneGestures();

				// Only x and z are eased; y keeps the value SetView copied from startPos.
				tempPosition.x = Mathf.Lerp(tempPosition.x, newPos.x, Time.deltaTime * damping);
				tempPosition.z = Mathf.Lerp(tempPosition.z, newPos.z, Time.deltaTime * damping);

				transform.position = tempPosition;

				tempZoom = Mathf.Lerp(tempZoom, newZoom, Time.deltaTime * damping);

				cam.orthographicSize = tempZoom;
			}
		}
	}

	private void checkPhoneGestures()
	{
		if(Singleton<PlayAnimationLogic>.Instance.GetGesturesAllowed())
		{
			// If zoom and drag are both reported in the same frame, zoom wins and the drag is
			// ignored.
			if (inputScript.GetCurrentTouchEvent() == TouchEvent.ZOOM || inputScript.GetCurrentMouseEvent() == MouseEvent.ZOOM || inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.ZOOM)
			{
				getCameras_NewZoom();
			}
			else if (inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG || inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG || inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.DRAG)
			{
				getCameras_NewPosition();
			}
		}
	}

	private void getCameras_NewZoom()
	{
		// For example, a zoom value of 50 on a tablet or phone build lowers newZoom by 4, say from
		// 20 to 16. The result is kept within 10 to 20.
		newZoom -= inputScript.GetZoomValue() * zoomSpeed;

		if (newZoom < 10f)
		{
			newZoom = 10f;
		}
		else if (newZoom > 20f)
		{
			newZoom = 20f;
		}
	}

	private void getCameras_NewPosition()
	{
		// The axes differ by build. Tablet or phone builds move z by drag y and x by drag x, both
		// inverted, so a drag of (10, 0) shifts newPos.x by -0.5. Other builds move z by inverted
		// drag x and x by drag y.
		if (iosBuild)
		{
			newPos.z += -inputScript.GetDragDistance().y * dragSpeed;
		}
		else
		{
			newPos.z += -inputScript.GetDragDistance().x * dragSpeed;
		}

		if (iosBuild)
		{
			newPos.x += -inputScript.GetDragDistance().x * dragSpeed;
		}
		else
		{
			newPos.x += inputScript.GetDragDistance().y * dragSpeed;
		}

		keepCameraNewPosInBounds();
	}

	private void keepCameraNewPosInBounds()
	{
		// Only the target is clamped; because the eased position follows it, the camera stays
		// within ±14.5 on x and ±7.5 on z.
		if (newPos.x > 14.5f)
		{
			newPos.x = 14.5f;
		}
		else if (newPos.x < -14.5f)
		{
			newPos.x = -14.5f;
		}

		if (newPos.z > 7.5f)
		{
			newPos.z = 7.5f;
		}
		else if (newPos.z < -7.5f)
		{
			newPos.z = -7.5f;
		}
	}

	public void SetView (CameraSetting par)
	{
		// All six view buttons are first reset to colour index 1, and only the selected preset's
		// button is then set to 3; the mobile and video presets highlight none.
		ButtonDefaultGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(1);
		ButtonHalfIceDefGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(1);
		ButtonHalfIceOffGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(1);
		ButtonPeriodDefGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(1);
		ButtonPeriodNeutGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(1);
		ButtonPeriodOffGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(1);

		current2Dview = par;

		switch (current2Dview)
		{
			case CameraSetting.DEFAULT:
				{
					startPos.x = 0f;
					startRot.y = 0f;

					BlockTouch1.SetActive(false);
					BlockTouch2.SetActive(false);

					ButtonDefaultGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(3);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleSpielerOrientierungenNachOben(true);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(true);

					iPhoneGesturesOn = false;

					break;
				}

			case CameraSetting.HALF_ICE_DEF:
				{
					startPos.x = 15f;
					startRot.y = 270f;

					BlockTouch1.SetActive(true);
					BlockTouch1.transform.localPosition = new Vector3(0f, 25f, 5f);
					BlockTouch2.SetActive(false);

					ButtonHalfIceDefGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(3);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleSpielerOrientierungenNachOben(false);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(false);

					iPhoneGesturesOn = false;

					break;
				}

			case CameraSetting.HALF_ICE_OFF:
				{
					startPos.x = -15f;
					startRot.y = 270f;

					BlockTouch1.SetActive(true);
					BlockTouch1.transform.localPosition = new Vector3(0f, 25f, -5f);
					BlockTouch2.SetActive(false);

					ButtonHalfIceOffGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(3);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleSpielerOrientierungenNachOben(false);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(false);

					iPhoneGesturesOn = false;

					break;
				}

			case CameraSetting.PERIOD_DEF:
				{
					startPos.x = 18.2f;
					startRot.y = 270f;

					BlockTouch1.SetActive(true);
					BlockTouch1.transform.localPosition = new Vector3(0f, 25f, -1.3f);
					BlockTouch2.SetActive(false);

					ButtonPeriodDefGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(3);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleSpielerOrientierungenNachOben(false);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(false);

					iPhoneGesturesOn = false;

					break;
				}

			case CameraSetting.PERIOD_NEUT:
				{
					startPos.x = 0f;
					startRot.y = 270f;

					BlockTouch1.SetActive(true);
					BlockTouch1.transform.localPosition = new Vector3(0f, 25f, 17f);
					BlockTouch2.SetActive(true);
					BlockTouch2.transform.localPosition = new Vector3(0f, 25f, -17f);

					ButtonPeriodNeutGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(3);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleSpielerOrientierungenNachOben(false);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(false);

					iPhoneGesturesOn = false;

					break;
				}

			case CameraSetting.PERIOD_OFF:
				{
					startPos.x = -18.2f;
					startRot.y = 270f;

					BlockTouch1.SetActive(true);
					BlockTouch1.transform.localPosition = new Vector3(0f, 25f, 1.3f);
					BlockTouch2.SetActive(false);

					ButtonPeriodOffGraphic.GetComponent<ColorSetter>().SetUnitySpriteColor(3);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleSpielerOrientierungenNachOben(false);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(false);

					iPhoneGesturesOn = false;

					break;
				}

			case CameraSetting.MOBILE_LANDSCAPE:
				{
					newZoom = 20f;
					tempZoom = newZoom;

					// This preset keeps whatever startPos.x the previous call left, and it sets
					// both the target and the eased zoom to 20 so the zoom jumps there at once.
					startRot.y = 0f;

					BlockTouch1.SetActive(false);
					BlockTouch2.SetActive(false);

					Singleton<SpielfeldLogik>.Instance.SetzeAlleSpielerOrientierungenNachOben(true);
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(true);

					iPhoneGesturesOn = true;

					break;
				}

			case CameraSetting.VIDEO_CREATOR:
				{
					startPos.x = 0f;
					startRot.y = 0f;

					BlockTouch1.SetActive(false);
					BlockTouch2.SetActive(false);

					// The video presets leave player orientations as they were and only turn
					// drawing handles upward.
					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(true);

					iPhoneGesturesOn = false;

					break;
				}

			case CameraSetting.VIDEO_PLAYER:
				{
					startPos.x = 0f;
					startRot.y = 0f;

					BlockTouch1.SetActive(false);
					BlockTouch2.SetActive(false);

					Singleton<SpielfeldLogik>.Instance.SetzeAlleDrawingHandlesNachOben(true);

					iPhoneGesturesOn = false;

					break;
				}

			default: print("this setting is not implemented!");
				break;
		}

		// Target, eased value and transform are reset together, so the camera does not ease over
		// from the old view, and any panning done in mobile mode is dropped.
		newPos = startPos;
		tempPosition = newPos;
		transform.position = startPos;
		transform.localEulerAngles = startRot;
	}

	public void SetOn (bool par)
	{
		// cam is assigned in Start, so this call relies on Start having run; the same flag also
		// gates Update.
		cam.enabled = par;
		on = par;
	}

	public CameraSetting GetView()
	{
		// Before any SetView call, this returns the enum's default value.
		return current2Dview;
	}
}
