/*
 * Serializable record of one goal on the ice: an id, a start position on the x and z axes, and a
 * turn in degrees. The object creator places, moves, turns and deletes it.
 */
using System;

/// <summary>
/// A goal at a spot on the ice, turned by Rotation degrees around y.
/// </summary>
[Serializable]
public class Goal_DataModel
{
    private short goalID;
    private float startX;
    private float startZ;
    private float rotation;

    /// <summary>
    /// Leaves every field at its default: id 0, position (0, 0) and rotation 0.
    /// </summary>
    public Goal_DataModel()
    {
    }

    public Goal_DataModel(short parID, float parX, float parZ, float parRotation)
    {
        this.goalID = parID;
        this.startX = parX;
        this.startZ = parZ;
        this.rotation = parRotation;
    }

    /// <summary>
    /// All four fields are value types, so the clone shares no state with this goal.
    /// </summary>
    public Goal_DataModel CloneMe()
    {
        return new Goal_DataModel(this.goalID, this.startX, this.startZ, this.rotation);
    }

    public short GoalID { get => goalID; set => goalID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
    public float Rotation { get => rotation; set => rotation = value; }
}
