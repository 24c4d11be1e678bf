using UnityEngine;

/// <summary>
/// A straight line on the ice ("Linie", one unit long along z) with arrow heads at either end
/// ("PfeilStart", "PfeilEnde"); Handle0 and Handle1 sit on its ends.
/// </summary>
public class StraightLine : Zeichnung
{
    public override DrawingType GetDrawingType()
    {
        return DrawingType.Line;
    }

    protected override void FormAufbauen()
    {
        StraightLine_DataModel linie = (StraightLine_DataModel)element;
        Vector3 start = new Vector3(linie.StartX, 0f, linie.StartZ);
        Vector3 ende = new Vector3(linie.EndX, 0f, linie.EndZ);
        Transform stueck = transform.Find("Linie");
        stueck.localScale = new Vector3(GetBreite(), 1f, 1f);
        CalculationHelper.StueckZwischenPunkteLegen(stueck, start, ende);

        float richtung = CalculationHelper.BerechneTranformRotation(ende - start);
        pfeilSetzen(transform.Find("PfeilStart"), start, richtung + 180f, linie.StartArrow);
        pfeilSetzen(transform.Find("PfeilEnde"), ende, richtung, linie.EndArrow);
    }

    private void pfeilSetzen(Transform parPfeil, Vector3 parPosition, float parRichtung, bool parSichtbar)
    {
        parPfeil.localPosition = parPosition;
        parPfeil.localEulerAngles = new Vector3(0f, parRichtung, 0f);
        parPfeil.GetComponent<Renderer>().enabled = parSichtbar;
    }

    protected override Vector3[] GetHandlePunkte()
    {
        StraightLine_DataModel linie = (StraightLine_DataModel)element;
        return new[] { new Vector3(linie.StartX, 0f, linie.StartZ), new Vector3(linie.EndX, 0f, linie.EndZ) };
    }
}
