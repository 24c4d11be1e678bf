using UnityEngine;

/// <summary>
/// A text lying on the ice: "Text" in the regular and "TextBold" in the bold font, one of them
/// shown; Handle0 on the text moves it, Handle1 beside it turns it.
/// </summary>
public class DrawText : Zeichnung
{
    /// <summary>
    /// Distance of the turning handle from the text.
    /// </summary>
    public float DrehHandleAbstand = 2f;

    public override DrawingType GetDrawingType()
    {
        return DrawingType.Text;
    }

    protected override void FormAufbauen()
    {
        DrawText_DataModel text = (DrawText_DataModel)element;
        foreach (string name in new[] { "Text", "TextBold" })
        {
            Transform teil = transform.Find(name);
            teil.localPosition = new Vector3(text.StartX, 0f, text.StartZ);
            teil.localEulerAngles = new Vector3(90f, text.Rotation, 0f);
            teil.GetComponent<TextMesh>().text = text.Text;
            teil.GetComponent<Renderer>().enabled = text.Bold == (name == "TextBold");
        }
    }

    protected override Vector3[] GetHandlePunkte()
    {
        DrawText_DataModel text = (DrawText_DataModel)element;
        Vector3 position = new Vector3(text.StartX, 0f, text.StartZ);
        double winkel = text.Rotation * System.Math.PI / 180.0;
        Vector3 seite = new Vector3((float)System.Math.Cos(winkel), 0f, -(float)System.Math.Sin(winkel)) * DrehHandleAbstand;
        return new[] { position, position + seite };
    }
}
