using UnityEngine;

/// <summary>
/// An ellipse on the ice: the unit ring "Ring" and, when filled, the unit disc "Fuellung",
/// stretched over the box of its four edge points; Handle0 to Handle3 sit on those points.
/// </summary>
public class Circle : Zeichnung
{
    public override DrawingType GetDrawingType()
    {
        return DrawingType.Circle;
    }

    protected override void FormAufbauen()
    {
        Vector3[] kanten = GetHandlePunkte();
        Transform ring = transform.Find("Ring");
        Square.FuellungSetzen(ring, kanten, true);
        Square.FuellungSetzen(transform.Find("Fuellung"), kanten, element.Fill);
    }

    protected override Vector3[] GetHandlePunkte()
    {
        Vector2[] kanten = ((Circle_DataModel)element).Edges;
        Vector3[] punkte = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            punkte[i] = new Vector3(kanten[i].x, 0f, kanten[i].y);
        }
        return punkte;
    }
}
