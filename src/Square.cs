using UnityEngine;

/// <summary>
/// A four-cornered shape on the ice: edges "Kante0" to "Kante3" (each one unit long along z)
/// between its corners and, when filled, "Fuellung" over the box they span; Handle0 to Handle3
/// sit on the corners.
/// </summary>
public class Square : Zeichnung
{
    public override DrawingType GetDrawingType()
    {
        return DrawingType.Square;
    }

    protected override void FormAufbauen()
    {
        Vector3[] ecken = GetHandlePunkte();
        for (int i = 0; i < 4; i++)
        {
            Transform kante = transform.Find("Kante" + i);
            kante.localScale = new Vector3(GetBreite(), 1f, 1f);
            CalculationHelper.StueckZwischenPunkteLegen(kante, ecken[i], ecken[(i + 1) % 4]);
        }
        FuellungSetzen(transform.Find("Fuellung"), ecken, element.Fill);
    }

    /// <summary>
    /// Lays a unit square over the box that the points span.
    /// </summary>
    public static void FuellungSetzen(Transform parFuellung, Vector3[] parPunkte, bool parSichtbar)
    {
        float minX = parPunkte[0].x;
        float maxX = parPunkte[0].x;
        float minZ = parPunkte[0].z;
        float maxZ = parPunkte[0].z;
        foreach (Vector3 punkt in parPunkte)
        {
            minX = Mathf.Min(minX, punkt.x);
            maxX = Mathf.Max(maxX, punkt.x);
            minZ = Mathf.Min(minZ, punkt.z);
            maxZ = Mathf.Max(maxZ, punkt.z);
        }
        parFuellung.localPosition = new Vector3((minX + maxX) / 2f, 0f, (minZ + maxZ) / 2f);
        parFuellung.localScale = new Vector3(maxX - minX, 1f, maxZ - minZ);
        parFuellung.GetComponent<Renderer>().enabled = parSichtbar;
    }

    protected override Vector3[] GetHandlePunkte()
    {
        Vector2[] ecken = ((Square_DataModel)element).Corners;
        Vector3[] punkte = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            punkte[i] = new Vector3(ecken[i].x, 0f, ecken[i].y);
        }
        return punkte;
    }
}
