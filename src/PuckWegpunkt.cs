using System;
using UnityEngine;

/// <summary>
/// One end of a puck movement: where and when the puck is there and, if a player holds it there,
/// that player's ID and waypoint index (-1 when no player is involved).
/// </summary>
[Serializable]
public class PuckWegpunkt
{
    private short beteiligterSpielerID = -1;
    private short index;
    private Vector3 position;
    private short spielerWegpunktIndex = -1;
    private float timing;

    public PuckWegpunkt()
    {
    }

    public PuckWegpunkt(short parIndex, Vector3 parPosition, float parTiming, short parSpielerID, short parSpielerWegpunktIndex)
    {
        this.index = parIndex;
        this.position = parPosition;
        this.timing = parTiming;
        this.beteiligterSpielerID = parSpielerID;
        this.spielerWegpunktIndex = parSpielerWegpunktIndex;
    }

    public PuckWegpunkt CloneMe()
    {
        return new PuckWegpunkt(this.index, this.position, this.timing, this.beteiligterSpielerID, this.spielerWegpunktIndex);
    }

    public short BeteiligterSpielerID { get => beteiligterSpielerID; set => beteiligterSpielerID = value; }
    public short Index { get => index; set => index = value; }
    public Vector3 Position { get => position; set => position = value; }
    public short SpielerWegpunktIndex { get => spielerWegpunktIndex; set => spielerWegpunktIndex = value; }
    public float Timing { get => timing; set => timing = value; }
}
