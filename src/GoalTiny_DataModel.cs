using System;

/// <summary>
/// A small training goal at a spot on the ice, turned by Rotation degrees around y.
/// </summary>
[Serializable]
public class GoalTiny_DataModel
{
    private short goalTinyID;
    private float startX;
    private float startZ;
    private float rotation;

    public GoalTiny_DataModel()
    {
    }

    public GoalTiny_DataModel(short parID, float parX, float parZ, float parRotation)
    {
        this.goalTinyID = parID;
        this.startX = parX;
        this.startZ = parZ;
        this.rotation = parRotation;
    }

    public GoalTiny_DataModel CloneMe()
    {
        return new GoalTiny_DataModel(this.goalTinyID, this.startX, this.startZ, this.rotation);
    }

    public short GoalTinyID { get => goalTinyID; set => goalTinyID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
    public float Rotation { get => rotation; set => rotation = value; }
}
