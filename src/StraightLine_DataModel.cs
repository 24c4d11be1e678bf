/*
 * Holds the serializable end points and arrow flags of a straight line element. CloneMe builds a
 * new instance, hands it to the inherited KopiereNach, and then copies the four coordinates and
 * both arrow flags across through the properties.
 */
using System;

/// <summary>
/// A straight line drawn from (StartX, StartZ) to (EndX, EndZ), with an arrow head at either end.
/// </summary>
[Serializable]
public class StraightLine_DataModel : DrawElement
{
    private float startX;
    private float startZ;
    private float endX;
    private float endZ;
    private bool startArrow;
    /// <summary>
    /// Starts true while startArrow starts false, so a newly made line has an arrow at its end
    /// only.
    /// </summary>
    private bool endArrow = true;

    public StraightLine_DataModel CloneMe()
    {
        StraightLine_DataModel clone = new StraightLine_DataModel();
        KopiereNach(clone);
        clone.StartX = this.startX;
        clone.StartZ = this.startZ;
        clone.EndX = this.endX;
        clone.EndZ = this.endZ;
        clone.StartArrow = this.startArrow;
        clone.EndArrow = this.endArrow;
        return clone;
    }

    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
    public float EndX { get => endX; set => endX = value; }
    public float EndZ { get => endZ; set => endZ = value; }
    public bool StartArrow { get => startArrow; set => startArrow = value; }
    public bool EndArrow { get => endArrow; set => endArrow = value; }
}
