using System;

/// <summary>
/// What every drawing (line, square, circle, text) shares: its look and when it is shown.
/// It appears at StartTiming and lasts to the end of the drill unless its end was edited.
/// StartFade and EndFade fade it in and out; ShowOnExit keeps it on the finished picture.
/// </summary>
[Serializable]
public abstract class DrawElement
{
    private short drawingID;
    private short size = 1;
    private short color = 1;
    private bool fill;
    private bool endTimingHasBeenEdited;
    private float startTiming;
    private float endTiming;
    private bool startFade;
    private bool endFade;
    private bool showOnExit = true;

    /// <summary>
    /// End of the drill on the board; SpielfeldLogik sets it whenever the drill length changes.
    /// </summary>
    private static float drillEnde;

    public static void SetDrillEnde(float parZeit)
    {
        drillEnde = parZeit;
    }

    /// <summary>
    /// The edited end, or the end of the whole drill while the end was never edited.
    /// </summary>
    public float GetEffektiveEndZeit()
    {
        if (this.endTimingHasBeenEdited)
        {
            return this.endTiming;
        }
        return drillEnde;
    }

    protected void KopiereNach(DrawElement parZiel)
    {
        parZiel.DrawingID = this.drawingID;
        parZiel.Size = this.size;
        parZiel.Color = this.color;
        parZiel.Fill = this.fill;
        parZiel.EndTimingHasBeenEdited = this.endTimingHasBeenEdited;
        parZiel.StartTiming = this.startTiming;
        parZiel.EndTiming = this.endTiming;
        parZiel.StartFade = this.startFade;
        parZiel.EndFade = this.endFade;
        parZiel.ShowOnExit = this.showOnExit;
    }

    public short DrawingID { get => drawingID; set => drawingID = value; }
    public short Size { get => size; set => size = value; }
    public short Color { get => color; set => color = value; }
    public bool Fill { get => fill; set => fill = value; }
    public bool EndTimingHasBeenEdited { get => endTimingHasBeenEdited; set => endTimingHasBeenEdited = value; }
    public float StartTiming { get => startTiming; set => startTiming = value; }
    public float EndTiming { get => endTiming; set => endTiming = value; }
    public bool StartFade { get => startFade; set => startFade = value; }
    public bool EndFade { get => endFade; set => endFade = value; }
    public bool ShowOnExit { get => showOnExit; set => showOnExit = value; }
}
