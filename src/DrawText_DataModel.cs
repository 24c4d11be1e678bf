/*
 * Holds the data of one text drawing: the shared drawing data plus the text, its position, its
 * turn and the bold flag. CloneMe builds a new instance with the same values.
 */
using System;

/// <summary>
/// A text written on the ice at (StartX, StartZ), turned by Rotation degrees around y.
/// </summary>
[Serializable]
public class DrawText_DataModel : DrawElement
{
    private string text = "";
    private float startX;
    private float startZ;
    private float rotation;
    private bool bold;

    /// <summary>
    /// KopiereNach fills the shared fields first, then the text fields follow, so later changes to
    /// the clone leave this instance as it was.
    /// </summary>
    public DrawText_DataModel CloneMe()
    {
        DrawText_DataModel clone = new DrawText_DataModel();
        KopiereNach(clone);
        clone.Text = this.text;
        clone.StartX = this.startX;
        clone.StartZ = this.startZ;
        clone.Rotation = this.rotation;
        clone.Bold = this.bold;
        return clone;
    }

    public string Text { get => text; set => text = value; }
    public float StartX { get => startX; set => startX = value; }
    public float StartZ { get => startZ; set => startZ = value; }
    public float Rotation { get => rotation; set => rotation = value; }
    public bool Bold { get => bold; set => bold = value; }
}
