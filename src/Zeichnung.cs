using UnityEngine;

/// <summary>
/// What the four drawings on the ice (line, square, circle, text) share: their model, colour by
/// the model's colour index, fading in and out by their timing during playback, greying, and the
/// handles (children named "Handle0", "Handle1", ...) by which they are edited.
/// </summary>
public abstract class Zeichnung : MonoBehaviour
{
    /// <summary>
    /// Seconds a fade in or out lasts.
    /// </summary>
    private const float BLENDE_DAUER = 0.5f;

    /// <summary>
    /// Colours by the model's colour index, starting at 1.
    /// </summary>
    public Color[] Farben = { Color.black };
    public Color GrauFarbe = Color.grey;
    /// <summary>
    /// Line width per step of the model's size.
    /// </summary>
    public float BreiteJeGroesse = 0.15f;

    protected DrawElement element;
    private bool grau;
    private float alpha = 1f;

    public void Initialisieren(DrawElement par)
    {
        element = par;
        FormAktualisieren();
    }

    public DrawElement GetElement()
    {
        return element;
    }

    /// <summary>
    /// Lays out the pieces of the drawing after its model changed.
    /// </summary>
    public void FormAktualisieren()
    {
        FormAufbauen();
        Transform handle;
        Vector3[] punkte = GetHandlePunkte();
        for (int i = 0; (handle = transform.Find("Handle" + i)) != null; i++)
        {
            handle.localPosition = punkte[i];
        }
        farbeSetzen();
    }

    public abstract DrawingType GetDrawingType();

    protected abstract void FormAufbauen();

    /// <summary>
    /// Where the handles sit, in the order of their numbers.
    /// </summary>
    protected abstract Vector3[] GetHandlePunkte();

    protected float GetBreite()
    {
        return element.Size * BreiteJeGroesse;
    }

    /// <summary>
    /// A loaded drawing starts fully shown with its handles in place but hidden until it is
    /// selected.
    /// </summary>
    public void ActivateHandle_InitialSetup()
    {
        FormAktualisieren();
        Aktivieren(true);
        HandlesZeigen(false);
    }

    public void HandlesZeigen(bool par)
    {
        Transform handle;
        for (int i = 0; (handle = transform.Find("Handle" + i)) != null; i++)
        {
            handle.GetComponent<Renderer>().enabled = par;
            handle.GetComponent<Collider>().enabled = par;
        }
    }

    /// <summary>
    /// true shows the drawing fully for editing, false hides its handles for playback.
    /// </summary>
    public void Aktivieren(bool par)
    {
        if (par)
        {
            alpha = 1f;
            farbeSetzen();
        }
        else
        {
            HandlesZeigen(false);
        }
    }

    /// <summary>
    /// Shows the drawing from its start to its end, fading over half a second where a fade is set.
    /// </summary>
    public void BlendenNachTiming(float parZeit)
    {
        float start = element.StartTiming;
        float ende = element.GetEffektiveEndZeit();
        if (parZeit < start || parZeit > ende)
        {
            alpha = 0f;
        }
        else if (element.StartFade && parZeit < start + BLENDE_DAUER)
        {
            alpha = (parZeit - start) / BLENDE_DAUER;
        }
        else if (element.EndFade && parZeit > ende - BLENDE_DAUER)
        {
            alpha = (ende - parZeit) / BLENDE_DAUER;
        }
        else
        {
            alpha = 1f;
        }
        farbeSetzen();
    }

    public void FuerExitZeigen()
    {
        HandlesZeigen(false);
        alpha = element.ShowOnExit ? 1f : 0f;
        farbeSetzen();
    }

    public void SetGrau(bool par)
    {
        grau = par;
        farbeSetzen();
    }

    /// <summary>
    /// Lays the handles flat for the top view or turns them for the side views, as the labels of
    /// the players.
    /// </summary>
    public void SetHandlesNachOben(bool par)
    {
        Transform handle;
        for (int i = 0; (handle = transform.Find("Handle" + i)) != null; i++)
        {
            handle.localEulerAngles = par ? new Vector3(90f, 0f, 0f) : new Vector3(90f, 270f, 0f);
        }
    }

    private void farbeSetzen()
    {
        Color farbe = grau ? GrauFarbe : Farben[System.Math.Min(System.Math.Max((int)element.Color, 1), Farben.Length) - 1];
        farbe.a = alpha;
        foreach (Renderer teil in GetComponentsInChildren<Renderer>())
        {
            if (!teil.name.StartsWith("Handle"))
            {
                teil.material.color = farbe;
            }
        }
        foreach (TextMesh text in GetComponentsInChildren<TextMesh>())
        {
            text.color = farbe;
        }
    }
}
