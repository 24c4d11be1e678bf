/*
 * Animates local scale toward a target size over several frames, driven by the string state
 * "nichts", "scaleUp" or "scaleDown". ScaleToSize picks the direction and stores the span, and
 * Update steps through it, optionally destroying the object on arrival.
 */
using UnityEngine;

public class IconScaler : MonoBehaviour
{
	private string status = "nichts";
	private Vector3 newSize, difference;
	private float scaleSpeed;
	private bool scale;

	public bool ScaleDown;
	public bool DestroyWhenFinished;
	public Vector3 NormalSize, DragSize;

	void Update()
	{
		switch (status)
		{
			case "scaleUp":
				{
					// Each frame adds the whole span times deltaTime times speed, so speed 1 takes
					// about one second and speed 2 about half that. Arrival is judged on x alone,
					// after which the scale snaps exactly to newSize.
					transform.localScale += difference * Time.deltaTime * scaleSpeed;

					if (transform.localScale.x >= newSize.x)
					{
						transform.localScale = newSize;
						status = "nichts";

						if (DestroyWhenFinished)
						{
							Destroy(this.gameObject);
						}
					}
					break;
				}

			case "scaleDown":
				{
					transform.localScale -= difference * Time.deltaTime * scaleSpeed;

					if (transform.localScale.x <= newSize.x)
					{
						transform.localScale = newSize;
						status = "nichts";

						if (DestroyWhenFinished)
						{
							Destroy(this.gameObject);
						}
					}
					break;
				}

			case "nichts":
				{
					break;
				}

			default:
				{
					print("SpielfeldLogik: falscher Status!");
					break;
				}
		}
	}

	public void ScaleUpAtBeginning()
	{
		transform.localScale = new Vector3(0f,0f,0f);

		ScaleToSize(NormalSize, 1f);
	}

	public void ScaleToSize(Vector3 parSize, float parSpeed)
	{
		// The direction depends on x only; if x already equals the target, nothing starts and the
		// current state stays as it is.
		if (transform.localScale.x < parSize.x)
		{
			status = "scaleUp";
			newSize = parSize;
			scaleSpeed = parSpeed;
			difference = newSize - transform.localScale;
		}
		else if (transform.localScale.x > parSize.x)
		{
			status = "scaleDown";
			newSize = parSize;
			scaleSpeed = parSpeed;
			difference = transform.localScale - newSize;
		}
	}

	public void ScaleToNormalSize(float parSpeed)
	{
		ScaleToSize(NormalSize, parSpeed);
	}

	public void ScaleToDragSize(float parSpeed)
	{
		ScaleToSize(DragSize, parSpeed);
	}
}
