using System;
using UnityEngine;

/// <summary>
/// One point of a player's path: where and when the player is there, which way the body faces,
/// whether the player skates forwards, and the event at that point (never null).
/// </summary>
[Serializable]
public class SpielerWegpunkt
{
    private bool vorwaerts = true;
    private short index;
    private float koerperRotation;
    private float timing;
    private Vector3 position;
    private SpielerEvent spielerEvent;

    public SpielerWegpunkt()
    {
        this.spielerEvent = new SpielerEvent();
    }

    public SpielerWegpunkt(short parIndex, Vector3 parPosition, float parTiming, float parKoerperRotation, bool parVorwaerts, SpielerEvent parEvent)
    {
        this.index = parIndex;
        this.position = parPosition;
        this.timing = parTiming;
        this.koerperRotation = parKoerperRotation;
        this.vorwaerts = parVorwaerts;
        this.spielerEvent = parEvent;
    }

    public SpielerWegpunkt CloneMe()
    {
        return new SpielerWegpunkt(this.index, this.position, this.timing, this.koerperRotation, this.vorwaerts, this.spielerEvent.CloneMe());
    }

    public bool Vorwaerts { get => vorwaerts; set => vorwaerts = value; }
    public short Index { get => index; set => index = value; }
    public float KoerperRotation { get => koerperRotation; set => koerperRotation = value; }
    public float Timing { get => timing; set => timing = value; }
    public Vector3 Position { get => position; set => position = value; }
    public SpielerEvent SpielerEvent { get => spielerEvent; set => spielerEvent = value; }
}
