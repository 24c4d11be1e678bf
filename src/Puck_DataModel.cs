using System;
using System.Collections.Generic;

/// <summary>
/// A puck: where it lies at the start and how it moves between players afterwards.
/// </summary>
[Serializable]
public class Puck_DataModel
{
    private short puckID;
    private float startX;
    private float startZ;
    private List<PuckAnimation> puckAnimationen;

    public Puck_DataModel()
    {
        this.puckAnimationen = new List<PuckAnimation>();
    }

    public Puck_DataModel(short parID, float parX, float parZ)
    {
        this.puckID = parID;
        this.startX = parX;
        this.startZ = parZ;
        this.puckAnimationen = new List<PuckAnimation>();
    }

    public Puck_DataModel CloneMe()
    {
        Puck_DataModel clone = new Puck_DataModel(this.puckID, this.startX, this.startZ);
        foreach (PuckAnimation animation in this.puckAnimationen)
        {
            clone.PuckAnimationen.Add(animation.CloneMe());
        }
        return clone;
    }

    /// <summary>
    /// True when the ends of the puck's movements name more than one player, so a pass links
    /// those players and none of them may be deleted on its own.
    /// </summary>
    public bool WirdVonMehrerernSpielernVerwendet()
    {
        short ersterSpieler = -1;
        foreach (PuckAnimation animation in this.puckAnimationen)
        {
            foreach (PuckWegpunkt wegpunkt in animation.Wegpunkte)
            {
                if (wegpunkt.BeteiligterSpielerID == -1)
                {
                    continue;
                }
                if (ersterSpieler == -1)
                {
                    ersterSpieler = wegpunkt.BeteiligterSpielerID;
                }
                else if (ersterSpieler != wegpunkt.BeteiligterSpielerID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public short PuckID { get => puckID; set => puckID = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
    public List<PuckAnimation> PuckAnimationen { get => puckAnimationen; set => puckAnimationen = value; }
}
