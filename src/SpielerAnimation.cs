using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The recorded path of one player (on its child "Animation"): adds waypoints for the recording
/// actions, answers where the player is and how it faces at any time, and draws the path on the
/// ice as line pieces with an icon at every event. The notation stays fixed on the ice while the
/// player moves.
/// </summary>
public class SpielerAnimation : MonoBehaviour
{
    /// <summary>
    /// Skating speeds in m/s for SpeedSetting SLOW, MEDIUM and FAST; FAST counts as full speed.
    /// </summary>
    private static readonly float[] GESCHWINDIGKEITEN = { 3f, 5f, 7f };
    private const float PASS_GESCHWINDIGKEIT = 15f;
    private const float SCHUSS_GESCHWINDIGKEIT = 30f;
    private const float DUMP_GESCHWINDIGKEIT = 20f;
    private const float MS_ZU_KMH = 3.6f;

    /// <summary>
    /// Line pieces by LinienType, each one unit long along z.
    /// </summary>
    public GameObject[] LinienPrefabs;
    public GameObject IconPrefab;
    /// <summary>
    /// Icon sprites by OnIceEventType.
    /// </summary>
    public Sprite[] IconSprites;
    public Color LinienFarbe = Color.white;
    public float IconGroesse = 1f;
    public float IconGroesseBold = 1.5f;

    private SpielfeldLogik spielfeldScript;
    private Spieler spieler;
    private Spieler_DataModel spielerDM;
    private readonly List<Renderer> linien = new List<Renderer>();
    private readonly Dictionary<short, Transform> icons = new Dictionary<short, Transform>();

    public void Initialisieren(SpielfeldLogik parSpielfeld, Spieler parSpieler)
    {
        spielfeldScript = parSpielfeld;
        spieler = parSpieler;
        spielerDM = parSpieler.GetSpielerDM();
    }

    /// <summary>
    /// Keeps the notation on the ice, whereas the player it belongs to moves.
    /// </summary>
    private void LateUpdate()
    {
        if (spielfeldScript != null)
        {
            transform.position = spielfeldScript.transform.position;
        }
    }

    public Spieler_DataModel GetSpielerDM()
    {
        return spielerDM;
    }

    public short GetSpielerID()
    {
        return spielerDM.SpielerID;
    }

    public string GetSpielerIconNummer()
    {
        return spieler.GetPlayerIconNummer();
    }

    public bool GetIstRechtsHaender()
    {
        return spielerDM.IstRechtsHaender;
    }

    /// <summary>
    /// Draws the notation of a loaded waypoint: the line piece from the waypoint before and the
    /// icon of its event.
    /// </summary>
    public void SpielerWegpunktLaden(short parIndex, Vector3 parPosition, bool parVorwaerts, OnIceEventType parType, short parIconIndex, short parLinienIndex, short parPuckID)
    {
        if (parIndex > 0)
        {
            LinienType typ = linienTyp(parVorwaerts, parPuckID != -1 && parType != OnIceEventType.PUCK_AUFNAHME);
            if (parLinienIndex >= 0 && parLinienIndex < LinienPrefabs.Length)
            {
                typ = (LinienType)parLinienIndex;
            }
            linieZeichnen(spielerDM.SpielerWegpunkte[parIndex - 1].Position, parPosition, typ);
        }
        if (parIconIndex != -1)
        {
            iconSetzen(parIndex, parPosition, parType);
        }
    }

    private static LinienType linienTyp(bool parVorwaerts, bool parMitPuck)
    {
        if (parMitPuck)
        {
            return parVorwaerts ? LinienType.PLAYER_LAUFEN_MIT_PUCK_VW : LinienType.PLAYER_LAUFEN_MIT_PUCK_RW;
        }
        return parVorwaerts ? LinienType.PLAYER_LAUFEN_OHNE_PUCK_VW : LinienType.PLAYER_LAUFEN_OHNE_PUCK_RW;
    }

    private void linieZeichnen(Vector3 parVon, Vector3 parNach, LinienType parTyp)
    {
        if ((parNach - parVon).magnitude == 0f)
        {
            return;
        }
        Transform stueck = Instantiate(LinienPrefabs[(int)parTyp]).transform;
        stueck.SetParent(transform, false);
        CalculationHelper.StueckZwischenPunkteLegen(stueck, parVon, parNach);
        stueck.GetComponent<Renderer>().material.color = LinienFarbe;
        stueck.GetComponent<Renderer>().enabled = spieler.GetNotationEin();
        linien.Add(stueck.GetComponent<Renderer>());
    }

    private void iconSetzen(short parIndex, Vector3 parPosition, OnIceEventType parType)
    {
        Transform icon = Instantiate(IconPrefab).transform;
        icon.SetParent(transform, false);
        icon.localPosition = parPosition;
        icon.localScale = new Vector3(IconGroesse, IconGroesse, IconGroesse);
        icon.GetComponent<SpriteRenderer>().sprite = IconSprites[(int)parType];
        icon.GetComponent<Renderer>().enabled = spieler.GetNotationEin();
        icons[parIndex] = icon;
    }

    /// <summary>
    /// Adds a piece of skating path to the given spot. The time it takes follows from the
    /// player's speed; the body faces the way the player skates, or away from it skating backwards.
    /// Where the player changes between forwards and backwards a turn event is put.
    /// </summary>
    public void Action_Skaten(Vector3 parPosition)
    {
        SpielerWegpunkt letzter = GetLetzterWegpunktDM();
        Vector3 weg = parPosition - letzter.Position;
        bool vorwaerts = spieler.GetVorwaertsFahren();
        if (letzter.Vorwaerts != vorwaerts)
        {
            letzter = ereignisAmEnde(OnIceEventType.DREHEN, spieler.GetPuckAmStockID(), letzter.KoerperRotation);
            letzter.Vorwaerts = vorwaerts;
        }
        else if (letzter.SpielerEvent.GetIstEnde())
        {
            // The path goes on, so its old end is no longer an event.
            iconEntfernen(letzter);
            letzter.SpielerEvent.OnIceEventType = OnIceEventType.SKATE;
        }
        float rotation = CalculationHelper.BerechneTranformRotation(vorwaerts ? weg : weg * -1f);
        float timing = letzter.Timing + weg.magnitude / GESCHWINDIGKEITEN[(int)spielerDM.DefaultSpeedSetting];
        neuerWegpunkt(parPosition, timing, rotation, vorwaerts, new SpielerEvent(OnIceEventType.SKATE, spieler.GetPuckAmStockID(), rotation), false);
    }

    /// <summary>
    /// Marks the end of a skated path with an ENDE icon.
    /// </summary>
    public void Action_SkatenBeenden()
    {
        SpielerWegpunkt letzter = GetLetzterWegpunktDM();
        if (letzter.SpielerEvent.OnIceEventType == OnIceEventType.SKATE)
        {
            ereignisAmEnde(OnIceEventType.ENDE, letzter.SpielerEvent.BeteiligtePuckID, letzter.KoerperRotation);
        }
    }

    /// <summary>
    /// The puck lay loose until now; from here on this player has it.
    /// </summary>
    public void Action_PuckAufnehmen(short parPuckID)
    {
        Puck puck = spielfeldScript.GetPuck(parPuckID).GetComponent<Puck>();
        SpielerWegpunkt wegpunkt = ereignisAmEnde(OnIceEventType.PUCK_AUFNAHME, parPuckID, GetLetzterWegpunktDM().KoerperRotation);
        PuckWegpunkt liegend = new PuckWegpunkt(0, puck.GetPositionZurZeit(wegpunkt.Timing), wegpunkt.Timing, -1, -1);
        puckAnimationHinzufuegen(parPuckID, PuckAnimationType.STILL, liegend, new List<Vector3>(), 0f, wegpunkt);
    }

    /// <summary>
    /// Changes the kind of an event, such as the direction of a turn or the type of a shot.
    /// </summary>
    public void EreignisTypAendern(SpielerWegpunkt parWegpunkt, OnIceEventType parTyp)
    {
        parWegpunkt.SpielerEvent.OnIceEventType = parTyp;
        icons[parWegpunkt.Index].GetComponent<SpriteRenderer>().sprite = IconSprites[(int)parTyp];
    }

    public void Action_Timing()
    {
        ereignisAmEnde(OnIceEventType.TIMING_PUNKT, spieler.GetPuckAmStockID(), GetLetzterWegpunktDM().KoerperRotation);
    }

    /// <summary>
    /// The player passes, looking at the receiver; the receiver's Action_PassAnnehmen adds the
    /// puck's flight.
    /// </summary>
    public void Action_PassDenPuck(short parPuckID, short parZuSpielerID)
    {
        Vector3 ziel = spielfeldScript.GetSpieler(parZuSpielerID).transform.localPosition;
        ereignisAmEnde(OnIceEventType.PASS, parPuckID, CalculationHelper.BerechneTranformRotation(ziel - GetLetzterWegpunktDM().Position));
    }

    /// <summary>
    /// The player takes the pass at the end of its path, when both the puck and the player are
    /// there.
    /// </summary>
    public void Action_PassAnnehmen(short parPuckID, float parAnnahmeTiming, SpielerWegpunkt parVonWegpunkt)
    {
        SpielerWegpunkt letzter = GetLetzterWegpunktDM();
        SpielerWegpunkt annahme;
        if (parAnnahmeTiming > letzter.Timing)
        {
            // The player waits at the end of its path until the puck arrives.
            annahme = neuerWegpunkt(letzter.Position, parAnnahmeTiming, letzter.KoerperRotation, letzter.Vorwaerts, new SpielerEvent(OnIceEventType.PUCK_AUFNAHME, parPuckID, letzter.KoerperRotation), true);
        }
        else
        {
            annahme = ereignisAmEnde(OnIceEventType.PUCK_AUFNAHME, parPuckID, letzter.KoerperRotation);
        }

        short passgeberID = -1;
        foreach (Spieler_DataModel anderer in spielfeldScript.GetSpielfeldDM().SpielerListe)
        {
            if (anderer.SpielerWegpunkte.Contains(parVonWegpunkt))
            {
                passgeberID = anderer.SpielerID;
            }
        }
        PuckWegpunkt abgabe = new PuckWegpunkt(0, parVonWegpunkt.Position, parVonWegpunkt.Timing, passgeberID, parVonWegpunkt.Index);
        puckAnimationHinzufuegen(parPuckID, PuckAnimationType.PASS, abgabe, new List<Vector3>(), 0f, annahme);
    }

    /// <summary>
    /// A wrist shot at the given point in the world; its type can be changed afterwards.
    /// </summary>
    public void Action_SchussAufTor(short parPuckID, Vector3 parZiel)
    {
        Vector3 ziel = parZiel - spielfeldScript.transform.position;
        SpielerWegpunkt schuss = ereignisAmEnde(OnIceEventType.SCHUSS_GEZOGEN, parPuckID, CalculationHelper.BerechneTranformRotation(ziel - GetLetzterWegpunktDM().Position));
        puckAnimationHinzufuegen(parPuckID, PuckAnimationType.SHOT, eigenerPuckWegpunkt(schuss), new List<Vector3> { ziel }, SCHUSS_GESCHWINDIGKEIT, null);
    }

    /// <summary>
    /// The puck is shot into the zone over the given points in the world.
    /// </summary>
    public void Action_DumpIn(short parPuckID, List<Vector3> parStellen)
    {
        List<Vector3> stellen = new List<Vector3>();
        foreach (Vector3 stelle in parStellen)
        {
            stellen.Add(stelle - spielfeldScript.transform.position);
        }
        SpielerWegpunkt dump = ereignisAmEnde(OnIceEventType.PUCK_DUMP_IN, parPuckID, CalculationHelper.BerechneTranformRotation(stellen[0] - GetLetzterWegpunktDM().Position));
        puckAnimationHinzufuegen(parPuckID, PuckAnimationType.DUMP, eigenerPuckWegpunkt(dump), stellen, DUMP_GESCHWINDIGKEIT, null);
    }

    private PuckWegpunkt eigenerPuckWegpunkt(SpielerWegpunkt parWegpunkt)
    {
        return new PuckWegpunkt(0, parWegpunkt.Position, parWegpunkt.Timing, spielerDM.SpielerID, parWegpunkt.Index);
    }

    /// <summary>
    /// Adds a movement to the puck's model: from parStart over the given points at the given speed,
    /// or to this player's waypoint when parAnkunft is set. The line is drawn at once.
    /// </summary>
    private void puckAnimationHinzufuegen(short parPuckID, PuckAnimationType parTyp, PuckWegpunkt parStart, List<Vector3> parStellen, float parGeschwindigkeit, SpielerWegpunkt parAnkunft)
    {
        Puck_DataModel puckDM = spielfeldScript.GetSpielfeldDM().GetPuckDM(parPuckID);
        PuckAnimation animation = new PuckAnimation();
        animation.Index = (short)puckDM.PuckAnimationen.Count;
        animation.PuckAnimationType = parTyp;
        animation.Wegpunkte.Add(parStart);

        PuckWegpunkt vorher = parStart;
        foreach (Vector3 stelle in parStellen)
        {
            float timing = vorher.Timing + (stelle - vorher.Position).magnitude / parGeschwindigkeit;
            vorher = new PuckWegpunkt((short)animation.Wegpunkte.Count, stelle, timing, -1, -1);
            animation.Wegpunkte.Add(vorher);
        }
        if (parAnkunft != null)
        {
            animation.Wegpunkte.Add(new PuckWegpunkt((short)animation.Wegpunkte.Count, parAnkunft.Position, parAnkunft.Timing, spielerDM.SpielerID, parAnkunft.Index));
        }
        puckDM.PuckAnimationen.Add(animation);

        switch (parTyp)
        {
            case PuckAnimationType.PASS:
                spielfeldScript.GetPuck(parPuckID).GetComponent<Puck>().PuckLinieLaden(animation, LinienType.PUCK_PASS);
                break;
            case PuckAnimationType.SHOT:
                spielfeldScript.GetPuck(parPuckID).GetComponent<Puck>().PuckLinieLaden(animation, LinienType.PUCK_SHOT);
                break;
            case PuckAnimationType.DUMP:
                spielfeldScript.GetPuck(parPuckID).GetComponent<Puck>().PuckLinieLaden(animation, LinienType.PUCK_DUMP_IN);
                break;
        }
    }

    /// <summary>
    /// The time a pass from the given waypoint needs to reach the given spot.
    /// </summary>
    public static float GetPassAnkunft(SpielerWegpunkt parVon, Vector3 parZiel)
    {
        return parVon.Timing + (parZiel - parVon.Position).magnitude / PASS_GESCHWINDIGKEIT;
    }

    /// <summary>
    /// Puts an event at the end of the path. A plain path end or end marker takes the event itself;
    /// after the start or another event a new waypoint on the same spot is added.
    /// </summary>
    private SpielerWegpunkt ereignisAmEnde(OnIceEventType parTyp, short parPuckID, float parBlickRotation)
    {
        SpielerWegpunkt letzter = GetLetzterWegpunktDM();
        SpielerEvent ereignis = new SpielerEvent(parTyp, parPuckID, parBlickRotation);
        if (letzter.Index > 0 && (letzter.SpielerEvent.OnIceEventType == OnIceEventType.SKATE || letzter.SpielerEvent.GetIstEnde()))
        {
            iconEntfernen(letzter);
            ereignis.IconIndex = iconIndexFuer(letzter.Index);
            ereignis.LinienIndex = letzter.SpielerEvent.LinienIndex;
            letzter.SpielerEvent = ereignis;
            iconSetzen(letzter.Index, letzter.Position, parTyp);
            return letzter;
        }
        return neuerWegpunkt(letzter.Position, letzter.Timing, letzter.KoerperRotation, letzter.Vorwaerts, ereignis, true);
    }

    private SpielerWegpunkt neuerWegpunkt(Vector3 parPosition, float parTiming, float parRotation, bool parVorwaerts, SpielerEvent parEvent, bool parMitIcon)
    {
        short index = (short)spielerDM.SpielerWegpunkte.Count;
        LinienType typ = linienTyp(parVorwaerts, parEvent.BeteiligtePuckID != -1);
        parEvent.LinienIndex = (short)typ;
        if (parMitIcon)
        {
            parEvent.IconIndex = iconIndexFuer(index);
        }
        SpielerWegpunkt wegpunkt = new SpielerWegpunkt(index, parPosition, parTiming, parRotation, parVorwaerts, parEvent);
        spielerDM.SpielerWegpunkte.Add(wegpunkt);
        SpielerWegpunktLaden(index, parPosition, parVorwaerts, parEvent.OnIceEventType, parEvent.IconIndex, parEvent.LinienIndex, parEvent.BeteiligtePuckID);
        return wegpunkt;
    }

    /// <summary>
    /// Icons are numbered along the path: the number of events before the waypoint.
    /// </summary>
    private short iconIndexFuer(short parIndex)
    {
        short anzahl = 0;
        for (int i = 0; i < parIndex; i++)
        {
            if (spielerDM.SpielerWegpunkte[i].SpielerEvent.GetNotationIstIcon())
            {
                anzahl++;
            }
        }
        return anzahl;
    }

    private void iconEntfernen(SpielerWegpunkt parWegpunkt)
    {
        parWegpunkt.SpielerEvent.IconIndex = -1;
        Transform icon;
        if (icons.TryGetValue(parWegpunkt.Index, out icon))
        {
            icons.Remove(parWegpunkt.Index);
            Destroy(icon.gameObject);
        }
    }

    /// <summary>
    /// The part of the path around a time: the last waypoint at or before it and the one after.
    /// Returns false before the start and after the end, with the waypoint there in parDavor.
    /// </summary>
    private bool abschnittBei(float parZeit, out SpielerWegpunkt parDavor, out SpielerWegpunkt parDanach)
    {
        List<SpielerWegpunkt> wegpunkte = spielerDM.SpielerWegpunkte;
        parDavor = GetWegpunktVorherGleich(parZeit);
        parDanach = null;
        if (parZeit < wegpunkte[0].Timing || parDavor.Index >= wegpunkte.Count - 1)
        {
            return false;
        }
        parDanach = wegpunkte[parDavor.Index + 1];
        return true;
    }

    public Vector3 GetPositionAufLaufweg(float parZeit)
    {
        SpielerWegpunkt davor;
        SpielerWegpunkt danach;
        if (!abschnittBei(parZeit, out davor, out danach))
        {
            return davor.Position;
        }
        float anteil = (parZeit - davor.Timing) / (danach.Timing - davor.Timing);
        return davor.Position + (danach.Position - davor.Position) * anteil;
    }

    public float GetKoerperRotationAufLaufweg(float parZeit)
    {
        SpielerWegpunkt davor;
        SpielerWegpunkt danach;
        if (!abschnittBei(parZeit, out davor, out danach))
        {
            return davor.KoerperRotation;
        }
        return spieler.GetActiveModellAnimation().GetRotation(davor, danach, parZeit);
    }

    /// <summary>
    /// How fast the player skates at a time, as a share of full speed: 0 while standing, 1 at FAST
    /// or faster.
    /// </summary>
    public float GetSpeedPercentageAt(float parZeit)
    {
        SpielerWegpunkt davor;
        SpielerWegpunkt danach;
        if (!abschnittBei(parZeit, out davor, out danach))
        {
            return 0f;
        }
        float geschwindigkeit = (danach.Position - davor.Position).magnitude / (danach.Timing - davor.Timing);
        return Mathf.Min(1f, geschwindigkeit / GESCHWINDIGKEITEN[(int)SpeedSetting.FAST]);
    }

    /// <summary>
    /// The last waypoint at or before the time; the start before the path begins.
    /// </summary>
    public SpielerWegpunkt GetWegpunktVorherGleich(float parZeit)
    {
        List<SpielerWegpunkt> wegpunkte = spielerDM.SpielerWegpunkte;
        return wegpunkte[CalculationHelper.SchnelleSucheSpielerWegpunktTiming(true, true, parZeit, wegpunkte, 0, wegpunkte.Count - 1)];
    }

    public SpielerWegpunkt GetWegpunkt(int parIndex)
    {
        return spielerDM.SpielerWegpunkte[parIndex];
    }

    public SpielerWegpunkt GetLetzterWegpunktDM()
    {
        return spielerDM.GetLetzterWegpunkt();
    }

    public int GetAnzahlWegpunkte()
    {
        return spielerDM.SpielerWegpunkte.Count;
    }

    public bool IstWegpunktDerLetzte(short parIndex)
    {
        return parIndex == spielerDM.SpielerWegpunkte.Count - 1;
    }

    /// <summary>
    /// The nearest waypoint with an event icon before the given one; the start has one always.
    /// </summary>
    public SpielerWegpunkt GetVorherigenSpielerWegpunktMitEvent(short parIndex)
    {
        for (int i = parIndex - 1; i > 0; i--)
        {
            if (spielerDM.SpielerWegpunkte[i].SpielerEvent.GetNotationIstIcon())
            {
                return spielerDM.SpielerWegpunkte[i];
            }
        }
        return spielerDM.SpielerWegpunkte[0];
    }

    /// <summary>
    /// The nearest waypoint with an event icon after the given one, or the last waypoint.
    /// </summary>
    public SpielerWegpunkt GetNaechstenSpielerWegpunktMitEvent(short parIndex)
    {
        for (int i = parIndex + 1; i < spielerDM.SpielerWegpunkte.Count; i++)
        {
            if (spielerDM.SpielerWegpunkte[i].SpielerEvent.GetNotationIstIcon())
            {
                return spielerDM.SpielerWegpunkte[i];
            }
        }
        return GetLetzterWegpunktDM();
    }

    private float wegLaengeZwischen(short parVon, short parBis)
    {
        float laenge = 0f;
        for (int i = parVon + 1; i <= parBis; i++)
        {
            laenge += (spielerDM.SpielerWegpunkte[i].Position - spielerDM.SpielerWegpunkte[i - 1].Position).magnitude;
        }
        return laenge;
    }

    /// <summary>
    /// Gives the two waypoints the new times and spreads the ones between at an even speed; on a
    /// path without length, evenly by count.
    /// </summary>
    public void VerteileTimingZwischen2Wegpunkten(short parVon, short parBis, float parVonZeit, float parBisZeit)
    {
        float gesamt = wegLaengeZwischen(parVon, parBis);
        spielerDM.SpielerWegpunkte[parVon].Timing = parVonZeit;
        for (short i = (short)(parVon + 1); i <= parBis; i++)
        {
            float anteil = gesamt > 0f ? wegLaengeZwischen(parVon, i) / gesamt : (float)(i - parVon) / (parBis - parVon);
            spielerDM.SpielerWegpunkte[i].Timing = parVonZeit + (parBisZeit - parVonZeit) * anteil;
        }
    }

    /// <summary>
    /// The average speed in km/h on the path between two waypoints for the given times; 0 when no
    /// time passes.
    /// </summary>
    public float GetSpeedAufPfadZwischen2WegpunktenBeiGegebenerZeit(short parVon, short parBis, float parVonZeit, float parBisZeit)
    {
        if (parBisZeit <= parVonZeit)
        {
            return 0f;
        }
        return wegLaengeZwischen(parVon, parBis) / (parBisZeit - parVonZeit) * MS_ZU_KMH;
    }

    /// <summary>
    /// Once the end of a path was given a time by hand it is a timing point.
    /// </summary>
    public void RecordEndEventInTimeEventUmwandeln()
    {
        SpielerWegpunkt letzter = GetLetzterWegpunktDM();
        if (letzter.SpielerEvent.GetIstEnde())
        {
            EreignisTypAendern(letzter, OnIceEventType.TIMING_PUNKT);
        }
    }

    /// <summary>
    /// Lays the start icon flat for the top view, or turns it for the side views, as the labels of
    /// the player.
    /// </summary>
    public void StartIconOrientationOben(bool par)
    {
        Transform start;
        if (icons.TryGetValue(0, out start))
        {
            start.localEulerAngles = par ? new Vector3(90f, 0f, 0f) : new Vector3(90f, 270f, 0f);
        }
    }

    /// <summary>
    /// A player with a path skates at the speed of its last skated stretch, rounded to the nearest
    /// setting; a player without one gets the given default.
    /// </summary>
    public void CalculateDefaultSkateSpeedFromLastPathAndSetItIfNecessaryOtherwiseSet(SpeedSetting parDefault)
    {
        SpielerWegpunkt letzter = GetLetzterWegpunktDM();
        SpielerWegpunkt davor = GetVorherigenSpielerWegpunktMitEvent(letzter.Index);
        float geschwindigkeit = GetSpeedAufPfadZwischen2WegpunktenBeiGegebenerZeit(davor.Index, letzter.Index, davor.Timing, letzter.Timing) / MS_ZU_KMH;
        if (geschwindigkeit <= 0f)
        {
            spielerDM.DefaultSpeedSetting = parDefault;
            return;
        }
        SpeedSetting naechste = SpeedSetting.SLOW;
        for (int i = 1; i < GESCHWINDIGKEITEN.Length; i++)
        {
            if (Mathf.Abs(GESCHWINDIGKEITEN[i] - geschwindigkeit) < Mathf.Abs(GESCHWINDIGKEITEN[(int)naechste] - geschwindigkeit))
            {
                naechste = (SpeedSetting)i;
            }
        }
        spielerDM.DefaultSpeedSetting = naechste;
    }

    public void SetIconsBold(bool par)
    {
        float groesse = par ? IconGroesseBold : IconGroesse;
        foreach (Transform icon in icons.Values)
        {
            icon.localScale = new Vector3(groesse, groesse, groesse);
        }
    }

    public void SetLinienSchwarz(bool par)
    {
        foreach (Renderer linie in linien)
        {
            linie.material.color = par ? Color.black : LinienFarbe;
        }
    }
}
