using System;

/// <summary>
/// The event a player performs at one waypoint. -1 in BeteiligtePuckID, IconIndex or LinienIndex
/// means no puck, no timeline icon or no drawn line.
/// </summary>
[Serializable]
public class SpielerEvent
{
    private short beteiligtePuckID = -1;
    private float blickRotation;
    private short iconIndex = -1;
    private short linienIndex = -1;
    private OnIceEventType onIceEventType = OnIceEventType.SKATE;

    public SpielerEvent()
    {
    }

    public SpielerEvent(OnIceEventType parType, short parPuckID, float parBlickRotation)
    {
        this.onIceEventType = parType;
        this.beteiligtePuckID = parPuckID;
        this.blickRotation = parBlickRotation;
    }

    public SpielerEvent CloneMe()
    {
        SpielerEvent clone = new SpielerEvent(this.onIceEventType, this.beteiligtePuckID, this.blickRotation);
        clone.IconIndex = this.iconIndex;
        clone.LinienIndex = this.linienIndex;
        return clone;
    }

    /// <summary>
    /// An event is shown as an icon on the timeline and the path once it has an icon index.
    /// </summary>
    public bool GetNotationIstIcon()
    {
        return this.iconIndex != -1;
    }

    /// <summary>
    /// True for the events that let go of the puck: passes, shots, dump-ins and drops.
    /// </summary>
    public bool IstPuckAbgabeEvent()
    {
        switch (this.onIceEventType)
        {
            case OnIceEventType.PASS:
            case OnIceEventType.SCHUSS_GEZOGEN:
            case OnIceEventType.SCHUSS_SNAP:
            case OnIceEventType.SCHUSS_SLAP:
            case OnIceEventType.SCHUSS_BACKHAND:
            case OnIceEventType.PUCK_DUMP_IN:
            case OnIceEventType.PUCK_DROP:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Passes, shots and dump-ins aim at a target, so the player looks along BlickRotation there.
    /// Every other event looks where the body turns.
    /// </summary>
    public bool GetHatBlickFokus()
    {
        return IstPuckAbgabeEvent() && this.onIceEventType != OnIceEventType.PUCK_DROP;
    }

    public bool GetIstEnde()
    {
        return this.onIceEventType == OnIceEventType.ENDE;
    }

    public short BeteiligtePuckID { get => beteiligtePuckID; set => beteiligtePuckID = value; }
    public float BlickRotation { get => blickRotation; set => blickRotation = value; }
    public short IconIndex { get => iconIndex; set => iconIndex = value; }
    public short LinienIndex { get => linienIndex; set => linienIndex = value; }
    public OnIceEventType OnIceEventType { get => onIceEventType; set => onIceEventType = value; }
}
