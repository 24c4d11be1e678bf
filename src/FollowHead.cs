/*
 * Moves this object each frame toward the head of the figure chosen by playing position, keeping
 * it yPolish above that head; SetOn chooses the head and turns following on or off.
 */
using UnityEngine;

public class FollowHead : MonoBehaviour
{
	public GameObject head1Player, head2Goalie, head3Coach;

	/// <summary>
	/// Time.deltaTime times 100 reaches 1 at 100 frames per second or fewer, and Mathf.Lerp clamps
	/// its factor, so at those rates the object lands on the head every frame.
	/// </summary>
	private float damping = 100f;
	private float yPolish = 0.23f;
	private bool on;
	private Transform followWho;
	private Vector3 tempPosition;

	void Start()
	{
		if(head1Player == null || head2Goalie == null || head3Coach == null)
		{
			Debug.LogError("Achtung die heads sind nicht referenziert!");
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (on)
		{
			tempPosition.x = Mathf.Lerp(transform.position.x, followWho.position.x, Time.deltaTime * damping);
			tempPosition.y = Mathf.Lerp(transform.position.y, followWho.position.y + yPolish, Time.deltaTime * damping);
			tempPosition.z = Mathf.Lerp(transform.position.z, followWho.position.z, Time.deltaTime * damping);

			transform.position = tempPosition;
		}
	}

	public void SetOn(bool parOn, SpielerPosition parPos)
	{
		on = parOn;

		switch (parPos)
		{
			// Attack and defence follow the same head.
			case SpielerPosition.STURM:
			case SpielerPosition.VERTEIDIGUNG:
				followWho = head1Player.transform;
				break;

			case SpielerPosition.TORHUETER:
				followWho = head2Goalie.transform;
				break;

			case SpielerPosition.COACH:
				followWho = head3Coach.transform;
				break;

			default: print("achtung, falscher parameter!");
				break;
		}

		tempPosition = followWho.position;
	}
}
