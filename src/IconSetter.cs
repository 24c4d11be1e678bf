/*
 * Updates a player preview icon: it turns the stick icon by handedness, swaps and tints the
 * position sprite, and writes the number into a TextMesh.
 */
using UnityEngine;

public class IconSetter : MonoBehaviour
{
	public Transform stockIconTr, positionIconTr, nummerIconTr;
	public Color Red, Yellow, Green, Blue;
	public Sprite VorschauIconPosOff, VorschauIconPosDef, VorschauIconPosGoa;

	public void SetIstRechtshaendler(bool par)
	{
		if (par)
		{
			stockIconTr.localEulerAngles = new Vector3(90f, 180f, 0f);
		}
		else
		{
			stockIconTr.localEulerAngles = new Vector3(270f, 0f, 0f);
		}
	}

	public void SetSpielerPosition(SpielerPosition par)
	{
		switch (par)
		{
			case SpielerPosition.STURM:
				{
					positionIconTr.GetComponent<SpriteRenderer>().sprite = VorschauIconPosOff;
					break;
				}

			case SpielerPosition.VERTEIDIGUNG:
				{
					positionIconTr.GetComponent<SpriteRenderer>().sprite = VorschauIconPosDef;
					break;
				}

			case SpielerPosition.TORHUETER:
				{
					positionIconTr.GetComponent<SpriteRenderer>().sprite = VorschauIconPosGoa;
					break;
				}

			// The coach shows the attacking-position sprite, and any value outside these four
			// cases leaves the sprite unchanged.
			case SpielerPosition.COACH:
				{
					positionIconTr.GetComponent<SpriteRenderer>().sprite = VorschauIconPosOff;
					break;
				}
		}
	}

	public void SetNummer(string par)
	{
		nummerIconTr.GetComponent<TextMesh>().text = par;
	}

	public void SetBlockFarbe (Color par)
	{
		// Tints the position icon's renderer, which is the same one whose sprite
		// SetSpielerPosition replaces.
		positionIconTr.GetComponent<SpriteRenderer>().color = par;
	}
}
