/*
 * Holds the serializable data of one puck movement: its index, line index, type and waypoints.
 * CloneMe makes a deep copy, cloning each waypoint into a new list, so edits to the copy leave the
 * original untouched.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One movement of a puck between players or to a spot: Wegpunkte[0] is where it leaves,
/// Wegpunkte[1] where it arrives.
/// </summary>
[Serializable]
public class PuckAnimation
{
    private short index;
    /// <summary>
    /// Starts at -1; the two-waypoint constructor leaves it there.
    /// </summary>
    private short linienIndex = -1;
    private PuckAnimationType puckAnimationType;
    private List<PuckWegpunkt> wegpunkte;

    public PuckAnimation()
    {
        this.wegpunkte = new List<PuckWegpunkt>();
    }

    /// <summary>
    /// Always yields exactly two waypoints, which is the minimum Puck.PuckLinieLaden accepts before
    /// it draws.
    /// </summary>
    public PuckAnimation(short parIndex, PuckAnimationType parType, PuckWegpunkt parStart, PuckWegpunkt parEnde)
    {
        this.index = parIndex;
        this.puckAnimationType = parType;
        this.wegpunkte = new List<PuckWegpunkt> { parStart, parEnde };
    }

    public PuckAnimation CloneMe()
    {
        // The parameterless constructor gives the clone its own empty list, which the loop then
        // fills.
        PuckAnimation clone = new PuckAnimation();
        clone.Index = this.index;
        clone.LinienIndex = this.linienIndex;
        clone.PuckAnimationType = this.puckAnimationType;
        foreach (PuckWegpunkt wegpunkt in this.wegpunkte)
        {
            clone.Wegpunkte.Add(wegpunkt.CloneMe());
        }
        return clone;
    }

    public short Index { get => index; set => index = value; }
    public short LinienIndex { get => linienIndex; set => linienIndex = value; }
    public PuckAnimationType PuckAnimationType { get => puckAnimationType; set => puckAnimationType = value; }
    public List<PuckWegpunkt> Wegpunkte { get => wegpunkte; set => wegpunkte = value; }
}
