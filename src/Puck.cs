using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One puck on the ice. While loose it lies where its model puts it at a time: at its start, in
/// flight on a pass, shot or dump-in, or where its last movement ended. On a stick it spins and
/// the player carries it. Its movements are drawn on the ice as lines.
/// </summary>
public class Puck : MonoBehaviour
{
    /// <summary>
    /// Line pieces by LinienType, each one unit long along z.
    /// </summary>
    public GameObject[] LinienPrefabs;
    public float DrehGeschwindigkeit = 360f;

    private Puck_DataModel puckDM;
    private bool frei = true;
    private bool drehen;
    private bool linksHerum;
    private float drehGeschwindigkeit;
    private float hoehe;
    private readonly List<Renderer> linien = new List<Renderer>();

    public void Initialisieren(Puck_DataModel par)
    {
        puckDM = par;
        hoehe = transform.localPosition.y;
    }

    private void Update()
    {
        if (drehen)
        {
            float winkel = drehGeschwindigkeit * Time.deltaTime * (linksHerum ? -1f : 1f);
            transform.localEulerAngles = transform.localEulerAngles + new Vector3(0f, winkel, 0f);
        }
    }

    public short GetPuckID()
    {
        return puckDM.PuckID;
    }

    public void SetFrei(bool par)
    {
        frei = par;
    }

    public bool GetFrei()
    {
        return frei;
    }

    /// <summary>
    /// Starts or stops the spin. parAmStock spins it as carried on a stick; a speed of 0 takes the
    /// default speed. Stopping lays the puck straight again.
    /// </summary>
    public void BallDrehen(bool parDrehen, bool parLinksHerum, float parGeschwindigkeit, bool parAmStock)
    {
        drehen = parDrehen && parAmStock;
        linksHerum = parLinksHerum;
        drehGeschwindigkeit = parGeschwindigkeit > 0f ? parGeschwindigkeit : DrehGeschwindigkeit;
        if (!drehen)
        {
            transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Draws a movement of the puck. Returns 0, or 1 when the movement names a player or player
    /// waypoint that the board does not have, so it cannot be played.
    /// </summary>
    public int PuckLinieLaden(PuckAnimation parAnimation, LinienType parTyp)
    {
        if (parAnimation.Wegpunkte.Count < 2)
        {
            return 1;
        }
        foreach (PuckWegpunkt wegpunkt in parAnimation.Wegpunkte)
        {
            if (wegpunkt.BeteiligterSpielerID != -1)
            {
                Spieler_DataModel spieler = Singleton<SpielfeldLogik>.Instance.GetSpielfeldDM().GetSpielerDM(wegpunkt.BeteiligterSpielerID);
                if (spieler == null || wegpunkt.SpielerWegpunktIndex < 0 || wegpunkt.SpielerWegpunktIndex >= spieler.SpielerWegpunkte.Count)
                {
                    return 1;
                }
            }
        }

        for (int i = 1; i < parAnimation.Wegpunkte.Count; i++)
        {
            Transform stueck = Instantiate(LinienPrefabs[(int)parTyp]).transform;
            // The lines lie on the ice, also when the puck is on a stick while they are drawn.
            stueck.SetParent(Singleton<SpielfeldLogik>.Instance.transform, false);
            CalculationHelper.StueckZwischenPunkteLegen(stueck, parAnimation.Wegpunkte[i - 1].Position, parAnimation.Wegpunkte[i].Position);
            linien.Add(stueck.GetComponent<Renderer>());
        }
        return 0;
    }

    public void LinienEntfernen()
    {
        foreach (Renderer linie in linien)
        {
            Destroy(linie.gameObject);
        }
        linien.Clear();
    }

    public void SetLinienSichtbar(bool par)
    {
        foreach (Renderer linie in linien)
        {
            linie.enabled = par;
        }
    }

    public void SetSichtbar(bool par)
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = par;
        }
    }

    /// <summary>
    /// Leaving playback puts a loose puck where it ends up.
    /// </summary>
    public void SetAufPlay(bool par)
    {
        if (!par && frei)
        {
            BewegeZurZeit(Singleton<SpielfeldLogik>.Instance.GetMaxZeit());
        }
    }

    public void BewegeZurZeit(float parZeit)
    {
        Vector3 position = GetPositionZurZeit(parZeit);
        transform.localPosition = new Vector3(position.x, hoehe, position.z);
    }

    /// <summary>
    /// Where the puck is at a time, on the ice of the board, going through its movements in order.
    /// A puck waiting to be picked up lies where its movement starts.
    /// </summary>
    public Vector3 GetPositionZurZeit(float parZeit)
    {
        Vector3 position = new Vector3(puckDM.StartX, 0f, puckDM.StartZ);
        foreach (PuckAnimation animation in puckDM.PuckAnimationen)
        {
            List<PuckWegpunkt> wegpunkte = animation.Wegpunkte;
            if (parZeit < wegpunkte[0].Timing)
            {
                break;
            }
            if (animation.PuckAnimationType == PuckAnimationType.STILL)
            {
                position = wegpunkte[0].Position;
                continue;
            }
            if (parZeit >= wegpunkte[wegpunkte.Count - 1].Timing)
            {
                position = wegpunkte[wegpunkte.Count - 1].Position;
                continue;
            }
            for (int i = 1; i < wegpunkte.Count; i++)
            {
                if (parZeit < wegpunkte[i].Timing)
                {
                    float anteil = (parZeit - wegpunkte[i - 1].Timing) / (wegpunkte[i].Timing - wegpunkte[i - 1].Timing);
                    return wegpunkte[i - 1].Position + (wegpunkte[i].Position - wegpunkte[i - 1].Position) * anteil;
                }
            }
        }
        return position;
    }
}
