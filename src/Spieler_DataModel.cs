using System;
using System.Collections.Generic;

/// <summary>
/// A player on the board: role, jersey label, line colour, skating speed, stick side and the
/// recorded path. SpielerWegpunkte[0] is the start position. Nummer above 0 is a jersey number,
/// 0 shows no label and below 0 is a PlayerNumberKennung code.
/// </summary>
[Serializable]
public class Spieler_DataModel
{
    /// <summary>
    /// Body rotations of the creation directions, in degrees around y: 0 looks up the board,
    /// 270 to its left.
    /// </summary>
    public const float BLICK_OBEN = 0f;
    public const float BLICK_LINKS = 270f;

    private short spielerID;
    private SpielerPosition spielerPosition;
    private short nummer;
    private short block = 1;
    private SpeedSetting defaultSpeedSetting = SpeedSetting.MEDIUM;
    private bool istRechtsHaender;
    private List<SpielerWegpunkt> spielerWegpunkte;

    public Spieler_DataModel()
    {
        this.spielerWegpunkte = new List<SpielerWegpunkt>();
    }

    public Spieler_DataModel CloneMe()
    {
        Spieler_DataModel clone = new Spieler_DataModel();
        clone.SpielerID = this.spielerID;
        clone.SpielerPosition = this.spielerPosition;
        clone.Nummer = this.nummer;
        clone.Block = this.block;
        clone.DefaultSpeedSetting = this.defaultSpeedSetting;
        clone.IstRechtsHaender = this.istRechtsHaender;
        foreach (SpielerWegpunkt wegpunkt in this.spielerWegpunkte)
        {
            clone.SpielerWegpunkte.Add(wegpunkt.CloneMe());
        }
        return clone;
    }

    public float GetTimingBei(int parIndex)
    {
        return this.spielerWegpunkte[parIndex].Timing;
    }

    public SpielerWegpunkt GetLetzterWegpunkt()
    {
        return this.spielerWegpunkte[this.spielerWegpunkte.Count - 1];
    }

    /// <summary>
    /// Models before version 3 created players looking up the board; they now look left. Every
    /// waypoint where the player still stands on the start spot with that old direction, body and
    /// start gaze alike, is turned left. Returns true when anything was changed.
    /// </summary>
    public bool DATAMODEL_FIXEN()
    {
        bool geaendert = false;

        foreach (SpielerWegpunkt wegpunkt in this.spielerWegpunkte)
        {
            if ((wegpunkt.Position - this.spielerWegpunkte[0].Position).magnitude > 0f)
            {
                break;
            }
            if (wegpunkt.KoerperRotation == BLICK_OBEN)
            {
                wegpunkt.KoerperRotation = BLICK_LINKS;
                geaendert = true;
            }
            if (wegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.START && wegpunkt.SpielerEvent.BlickRotation == BLICK_OBEN)
            {
                wegpunkt.SpielerEvent.BlickRotation = BLICK_LINKS;
                geaendert = true;
            }
        }

        return geaendert;
    }

    public short SpielerID { get => spielerID; set => spielerID = value; }
    public SpielerPosition SpielerPosition { get => spielerPosition; set => spielerPosition = value; }
    public short Nummer { get => nummer; set => nummer = value; }
    public short Block { get => block; set => block = value; }
    public SpeedSetting DefaultSpeedSetting { get => defaultSpeedSetting; set => defaultSpeedSetting = value; }
    public bool IstRechtsHaender { get => istRechtsHaender; set => istRechtsHaender = value; }
    public List<SpielerWegpunkt> SpielerWegpunkte { get => spielerWegpunkte; set => spielerWegpunkte = value; }
}
