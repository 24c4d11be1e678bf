/*
 * Turns this object's local Y angle toward a sibling named Body, toward a set target angle, or by
 * the user's drag. While touch listening is on and a drag or hold is active while the timeline is
 * not touched, drag distance builds up in rotationDifference. In third-person mode that offset is
 * measured from the body Y captured when the drag began; otherwise it is clamped to 160 degrees
 * and measured from the body's current Y. In every other frame the view eases toward the SetZiel
 * angle or toward the body, and rotationDifference is reset to the present offset.
 */
using UnityEngine;

public class BlickVerhalten : MonoBehaviour
{
	/// <summary>
	/// Used as a Lerp factor once multiplied by Time.deltaTime: at 60 frames per second, 10 covers
	/// about 0.17 of the remaining angle each frame. SetPlayDampingOn switches between 10 and 5.
	/// </summary>
	private float damping = 10f;
	private float zielRotation;
	private float touchStartYRotation;
	private float tempZielRotation;
	/// <summary>
	/// Body Y minus view Y, in degrees. Drags add to it, and Update resets it to the real offset in
	/// any frame without an applied drag, so each drag starts from the view as it is.
	/// </summary>
	private float rotationDifference;
	private float dragSpeed = 8f;
	private bool hatZiel, listenToTouch, touchStarted, thirdPersonCam;
	private Transform body;
	/// <summary>
	/// Keeps the view's Euler angles between frames, so the Y value being eased can run past 360 or
	/// below 0 instead of being read back normalized from the transform.
	/// </summary>
	private Vector3 tempRotation;

	private InputHandler inputScript;
	private TimeLine timelineSctipt;
	private bool iOSbuild;

	// Use this for initialization
	void Start ()
	{
		body = transform.parent.Find("Body");
		tempRotation = transform.localEulerAngles;

		inputScript = Singleton<InputHandler>.Instance;
		timelineSctipt = Singleton<PlayAnimationLogic>.Instance.GetTimelineScript();
		iOSbuild = Singleton<AppLogic>.Instance.GetTabletOrPhoneBuild();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (listenToTouch)
		{
			if (inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG || inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG || inputScript.GetCurrentTouchEvent() == TouchEvent.HOLD)
			{
				if (timelineSctipt.GetTimeLineState() != TimeLineState.TOUCHED)
				{
					// Tablet or phone builds take horizontal drag and other builds take vertical
					// drag; in both cases the sign is inverted.
					if (iOSbuild)
					{
						rotationDifference -= inputScript.GetDragDistance().x * Time.deltaTime * dragSpeed;
					}
					else
					{
						rotationDifference -= inputScript.GetDragDistance().y * Time.deltaTime * dragSpeed;
					}

					if (thirdPersonCam)
					{
						// hat er grade begonnen?
						if (!touchStarted)
						{
							// On the first drag frame in third-person mode only the anchor is
							// captured, so the view starts moving on the next frame.
							touchStarted = true;
							// dann starte mit position des owners
							touchStartYRotation = body.localEulerAngles.y;
							// mach nichts anderes
						}
						else
						{
							approachStartRotationDifference();
						}
					}
					else
					{
						// Without a third person camera the view may turn at most 160 degrees away
						// from the body, the offset taken the short way round.
						rotationDifference = Mathf.DeltaAngle(0f, rotationDifference);
						if(Mathf.Abs(rotationDifference) > 160f)
						{
							rotationDifference = Mathf.Sign(rotationDifference) * 160f;
						}

						approachRotationDifference();
					}

					// Returning here skips the reset at the end of Update, so rotationDifference
					// keeps adding up across the frames of one drag.
					return;
				}
			}
		}

		// Any frame without an applied drag re-arms the anchor capture for the next third-person
		// drag.
		touchStarted = false;

		if (hatZiel)
		{
			approachYRotationSmoothlyToZielRotation();
		}
		else
		{
			approachYRotationSmoothlyToBodyRotation();
		}

		rotationDifference = body.localEulerAngles.y - transform.localEulerAngles.y;
	}

	void approachRotationDifference()
	{
		tempZielRotation = body.localEulerAngles.y - rotationDifference;

		// Shifts tempRotation.y by a full turn when it lies more than 300 degrees from the target.
		// For example, 5 against 350 becomes 365, so the Lerp moves 15 degrees rather than 345.
		if(tempRotation.y - tempZielRotation < -300f)
		{
			tempRotation.y += 360f;
		}
		else if(tempRotation.y - tempZielRotation > 300f)
		{
			tempRotation.y -= 360f;
		}

		tempRotation.y = Mathf.Lerp(tempRotation.y, tempZielRotation, Time.deltaTime * damping);

		transform.localEulerAngles = tempRotation;
	}

	void approachStartRotationDifference()
	{
		// The target is measured from the anchor taken at drag start, not from the body's current
		// Y, and this path does not apply the 300-degree unwrap.
		tempZielRotation = touchStartYRotation - rotationDifference;

		tempRotation.y = Mathf.Lerp(tempRotation.y, tempZielRotation, Time.deltaTime * damping);

		transform.localEulerAngles = tempRotation;
	}

	void approachYRotationSmoothlyToBodyRotation()
	{
		// Takes the short way round. With view 10 and body 350 the gap is 340 and body is above
		// 180, so the Lerp heads for -10 and a negative result gets 360 added. With view 350 and
		// body 10 the Lerp heads for 370 and a result above 360 loses 360.
		if (Mathf.Abs(transform.localEulerAngles.y - body.localEulerAngles.y) < 180f)
		{
			tempRotation.y = Mathf.Lerp(transform.localEulerAngles.y, body.localEulerAngles.y, Time.deltaTime * damping);
		}
		else if (body.localEulerAngles.y > 180f)
		{
			tempRotation.y = Mathf.Lerp(transform.localEulerAngles.y, body.localEulerAngles.y - 360f, Time.deltaTime * damping);

			if (tempRotation.y < 0f)
			{
				tempRotation.y += 360f;
			}
		}
		else
		{
			tempRotation.y = Mathf.Lerp(transform.localEulerAngles.y, body.localEulerAngles.y + 360f, Time.deltaTime * damping);

			if(tempRotation.y > 360f)
			{
				tempRotation.y -= 360f;
			}
		}

		transform.localEulerAngles = tempRotation;
	}

	void approachYRotationSmoothlyToZielRotation()
	{
		// Uses the same short-way logic as the body version, applied to the angle passed to
		// SetZiel.
		if (Mathf.Abs(transform.localEulerAngles.y - zielRotation) < 180f)
		{
			tempRotation.y = Mathf.Lerp(transform.localEulerAngles.y, zielRotation, Time.deltaTime * damping);
		}
		else if (zielRotation > 180f)
		{
			tempRotation.y = Mathf.Lerp(transform.localEulerAngles.y, zielRotation - 360f, Time.deltaTime * damping);

			if(tempRotation.y < 0f)
			{
				tempRotation.y += 360f;
			}
		}
		else
		{
			tempRotation.y = Mathf.Lerp(transform.localEulerAngles.y, zielRotation + 360f, Time.deltaTime * damping);

			if(tempRotation.y > 360f)
			{
				tempRotation.y -= 360f;
			}
		}

		transform.localEulerAngles = tempRotation;
	}

	public void SetPlayDampingOn(bool par)
	{
		if (par)
		{
			damping = 5f;
		}
		else
		{
			damping = 10f;
		}
	}

	public void SetZiel(float parZielRotation)
	{
		zielRotation = parZielRotation;
		hatZiel = true;
	}

	public void SetKeinZiel()
	{
		hatZiel = false;
	}

	public void SetThirdPersonCamOn(bool par)
	{
		thirdPersonCam = par;
	}

	public void SetAufBodyRotation()
	{
		// Looks Body up again, clears any target and snaps the view to the body's Y without
		// easing.
		body = transform.parent.Find("Body");

		SetKeinZiel();

		tempRotation.y = body.localEulerAngles.y;
		transform.localEulerAngles = tempRotation;
	}

	public void SetListenToTouch (bool par)
	{
		listenToTouch = par;
		// Resets the offset so listening starts from the current view; this needs body, which is
		// assigned by Start or SetAufBodyRotation.
		rotationDifference = body.localEulerAngles.y - transform.localEulerAngles.y;
	}
}
