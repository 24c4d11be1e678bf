/*
 * Holds the ID and ice position of one tire; the empty constructor leaves all three values at
 * zero.
 */
using System;

/// <summary>
/// A tire lying at a spot on the ice (StartX, StartZ).
/// </summary>
[Serializable]
public class Tire_DataModel
{
    private short tireID;
    private float startX;
    private float startZ;

    public Tire_DataModel()
    {
    }

    public Tire_DataModel(short parID, float parX, float parZ)
    {
        this.tireID = parID;
        this.startX = parX;
        this.startZ = parZ;
    }

    /// <summary>
    /// Copies the three values into a new instance, so later changes to either one do not reach the
    /// other.
    /// </summary>
    public Tire_DataModel CloneMe()
    {
        return new Tire_DataModel(this.tireID, this.startX, this.startZ);
    }

    public short TireID { get => tireID; set => tireID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
}
