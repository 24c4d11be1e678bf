/*
 * Holds one serializable tire cart record: a short ID plus a start position on the x/z plane,
 * which the properties read and write directly.
 */
using System;

/// <summary>
/// A cart of tires at a spot on the ice (StartX, StartZ).
/// </summary>
[Serializable]
public class TireCart_DataModel
{
    private short tireCartID;
    private float startX;
    private float startZ;

    public TireCart_DataModel()
    {
    }

    public TireCart_DataModel(short parID, float parX, float parZ)
    {
        this.tireCartID = parID;
        this.startX = parX;
        this.startZ = parZ;
    }

    /// <summary>
    /// All three fields are value types, so changing the copy never changes this cart.
    /// </summary>
    public TireCart_DataModel CloneMe()
    {
        return new TireCart_DataModel(this.tireCartID, this.startX, this.startZ);
    }

    public short TireCartID { get => tireCartID; set => tireCartID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
}
