/*
 * Holds one rink divider's ID, its spot on the ice as x and z, and its rotation, all as plain
 * serializable fields with get and set properties. CloneMe copies all four into a new instance.
 */
using System;

/// <summary>
/// A rink divider at a spot on the ice, turned by Rotation degrees around y.
/// </summary>
[Serializable]
public class RinkDiv_DataModel
{
    private short rinkDivID;
    private float startX;
    private float startZ;
    private float rotation;

    /// <summary>
    /// Leaves the ID, position and rotation at zero.
    /// </summary>
    public RinkDiv_DataModel()
    {
    }

    public RinkDiv_DataModel(short parID, float parX, float parZ, float parRotation)
    {
        this.rinkDivID = parID;
        this.startX = parX;
        this.startZ = parZ;
        this.rotation = parRotation;
    }

    public RinkDiv_DataModel CloneMe()
    {
        // All four fields are value types, so the copy shares no state and may be changed without
        // touching this divider.
        return new RinkDiv_DataModel(this.rinkDivID, this.startX, this.startZ, this.rotation);
    }

    public short RinkDivID { get => rinkDivID; set => rinkDivID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
    public float Rotation { get => rotation; set => rotation = value; }
}
