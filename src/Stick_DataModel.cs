/*
 * Holds one stick on the ice as an id, a point (StartX, StartZ) and a turn of Rotation degrees
 * around y; CloneMe copies all four values into a new instance.
 */
using System;

/// <summary>
/// A stick lying at a spot on the ice, turned by Rotation degrees around y.
/// </summary>
[Serializable]
public class Stick_DataModel
{
    private short stickID;
    private float startX;
    private float startZ;
    private float rotation;

    /// <summary>
    /// Leaves every field at zero.
    /// </summary>
    public Stick_DataModel()
    {
    }

    public Stick_DataModel(short parID, float parX, float parZ, float parRotation)
    {
        this.stickID = parID;
        this.startX = parX;
        this.startZ = parZ;
        this.rotation = parRotation;
    }

    public Stick_DataModel CloneMe()
    {
        // All four fields are value types, so the clone shares no state with the original.
        return new Stick_DataModel(this.stickID, this.startX, this.startZ, this.rotation);
    }

    public short StickID { get => stickID; set => stickID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
    public float Rotation { get => rotation; set => rotation = value; }
}
