/*
 * Holds a cone's id and its spot on the ice; CloneMe returns a new object with the same three
 * values.
 */
using System;

/// <summary>
/// A cone at a spot on the ice (StartX, StartZ).
/// </summary>
[Serializable]
public class Cone_DataModel
{
    private short coneID;
    private float startX;
    private float startZ;

    /// <summary>
    /// Leaves the id and both coordinates at zero, which the setters can then fill.
    /// </summary>
    public Cone_DataModel()
    {
    }

    public Cone_DataModel(short parID, float parX, float parZ)
    {
        this.coneID = parID;
        this.startX = parX;
        this.startZ = parZ;
    }

    public Cone_DataModel CloneMe()
    {
        return new Cone_DataModel(this.coneID, this.startX, this.startZ);
    }

    public short ConeID { get => coneID; set => coneID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
}
