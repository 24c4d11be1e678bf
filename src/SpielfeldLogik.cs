using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ice ("Spielfeld"): holds the board's data model and its undo history, spawns every player,
/// puck, prop and drawing as a child from the prefabs, and moves, shows or greys them all at once.
/// Positions of the model are local to this object.
/// </summary>
public class SpielfeldLogik : Singleton<SpielfeldLogik>
{
    /// <summary>
    /// Length of a drill in which nothing moves yet, so timelines always have a span.
    /// </summary>
    private const float DEFAULT_ZEIT = 5f;

    /// <summary>
    /// A loose puck closer than this to a player can be picked up.
    /// </summary>
    private const float PUCK_AUFNAHME_DISTANZ = 1.5f;

    public GameObject SpielerPrefab;
    public GameObject PuckPrefab;
    public GameObject ConePrefab;
    public GameObject TirePrefab;
    public GameObject TireCartPrefab;
    public GameObject GoalPrefab;
    public GameObject GoalTinyPrefab;
    public GameObject StickPrefab;
    public GameObject RinkDivPrefab;
    public GameObject LiniePrefab;
    public GameObject SquarePrefab;
    public GameObject CirclePrefab;
    public GameObject DrawTextPrefab;

    private Spielfeld_DataModel spielfeldDM = new Spielfeld_DataModel();
    private readonly RecordAblauf aufnahmen = new RecordAblauf();
    /// <summary>
    /// Every spawned object with the data model it shows.
    /// </summary>
    private readonly Dictionary<Transform, object> objekte = new Dictionary<Transform, object>();
    private float maxZeit = DEFAULT_ZEIT;

    public void NewDatamodel()
    {
        ClearField(true, true);
        spielfeldDM = new Spielfeld_DataModel();
        spielfeldDM.Version = Singleton<AppLogic>.Instance.GetDataModelVersionNumber();
        ReCalculateMaxZeitAllerSpielerPucksUndDrawings();
    }

    public Spielfeld_DataModel GetSpielfeldDM()
    {
        return spielfeldDM;
    }

    /// <summary>
    /// Takes a model to show; the objects of the previous one are removed, the caller spawns the new
    /// ones.
    /// </summary>
    public void SetSpielfeldDM(Spielfeld_DataModel par)
    {
        ClearField(true, true);
        spielfeldDM = par;
        ReCalculateMaxZeitAllerSpielerPucksUndDrawings();
    }

    public RecordAblauf GetAufnahmen()
    {
        return aufnahmen;
    }

    public void RecordAblaufLeeren()
    {
        aufnahmen.Leeren();
    }

    /// <summary>
    /// Goes back one recorded step: the board of the record before it is loaded in place of the
    /// current one. Returns false when there is nothing to undo.
    /// </summary>
    public bool LetzteAufnahmeRueckgaengig()
    {
        Record record = aufnahmen.LetzteAufnahmeRueckgaengig();
        if (record == null)
        {
            return false;
        }
        // The record keeps its own copy, so later edits of the loaded board cannot change it.
        Singleton<CreatorControl>.Instance.LoadRecord(record.GetDatensatz().CloneMe());
        return true;
    }

    /// <summary>
    /// Removes the spawned objects, goals only with parAuchTore. Unless parNurObjekte, the same
    /// things are removed from the data model too.
    /// </summary>
    public void ClearField(bool parAuchTore, bool parNurObjekte)
    {
        foreach (Transform tr in new List<Transform>(objekte.Keys))
        {
            if (parAuchTore || !(objekte[tr] is Goal_DataModel))
            {
                ObjektEntfernen(tr);
            }
        }

        if (!parNurObjekte)
        {
            Spielfeld_DataModel leer = new Spielfeld_DataModel();
            leer.Version = spielfeldDM.Version;
            leer.CamSetting = spielfeldDM.CamSetting;
            if (!parAuchTore)
            {
                foreach (Goal_DataModel goal in spielfeldDM.GoalListe)
                {
                    leer.AddNewGoal(goal);
                }
            }
            spielfeldDM = leer;
        }
        ReCalculateMaxZeitAllerSpielerPucksUndDrawings();
    }

    /// <summary>
    /// Takes the object off the ice at once, so that it no longer counts in this frame, and destroys
    /// it at the end of the frame. A puck takes its drawn lines with it.
    /// </summary>
    public void ObjektEntfernen(Transform parObjekt)
    {
        if (parObjekt.GetComponent<Puck>() != null)
        {
            parObjekt.GetComponent<Puck>().LinienEntfernen();
        }
        objekte.Remove(parObjekt);
        parObjekt.SetParent(null, true);
        Destroy(parObjekt.gameObject);
    }

    /// <summary>
    /// The data model shown by a spawned object, or null for anything else.
    /// </summary>
    public object GetDatenmodell(Transform parObjekt)
    {
        object datenmodell;
        objekte.TryGetValue(parObjekt, out datenmodell);
        return datenmodell;
    }

    /// <summary>
    /// The spawned object that a hit part belongs to, or null when it is none of them.
    /// </summary>
    public Transform GetFeldObjekt(Transform parTeil)
    {
        for (Transform tr = parTeil; tr != null; tr = tr.parent)
        {
            if (objekte.ContainsKey(tr))
            {
                return tr;
            }
        }
        return null;
    }

    private Transform spawnen(GameObject parPrefab, object parDatenmodell, float parX, float parZ, float parRotation)
    {
        Transform tr = Instantiate(parPrefab).transform;
        tr.SetParent(transform, false);
        tr.localPosition = new Vector3(parX, parPrefab.transform.localPosition.y, parZ);
        tr.localEulerAngles = new Vector3(0f, parRotation, 0f);
        objekte[tr] = parDatenmodell;
        return tr;
    }

    public Transform GoalLaden(Goal_DataModel par)
    {
        return spawnen(GoalPrefab, par, par.StartX, par.StartZ, par.Rotation);
    }

    public Transform GoalTinyLaden(GoalTiny_DataModel par)
    {
        return spawnen(GoalTinyPrefab, par, par.StartX, par.StartZ, par.Rotation);
    }

    public Transform ConeLaden(Cone_DataModel par)
    {
        return spawnen(ConePrefab, par, par.StartX, par.StartZ, 0f);
    }

    public Transform TireLaden(Tire_DataModel par)
    {
        return spawnen(TirePrefab, par, par.StartX, par.StartZ, 0f);
    }

    public Transform TireCartLaden(TireCart_DataModel par)
    {
        return spawnen(TireCartPrefab, par, par.StartX, par.StartZ, 0f);
    }

    public Transform StickLaden(Stick_DataModel par)
    {
        return spawnen(StickPrefab, par, par.StartX, par.StartZ, par.Rotation);
    }

    public Transform RinkDivLaden(RinkDiv_DataModel par)
    {
        return spawnen(RinkDivPrefab, par, par.StartX, par.StartZ, par.Rotation);
    }

    public Transform PuckLaden(Puck_DataModel par)
    {
        Transform tr = spawnen(PuckPrefab, par, par.StartX, par.StartZ, 0f);
        tr.GetComponent<Puck>().Initialisieren(par);
        return tr;
    }

    public Transform LinieLaden(StraightLine_DataModel par)
    {
        return zeichnungLaden(LiniePrefab, par);
    }

    public Transform SquareLaden(Square_DataModel par)
    {
        return zeichnungLaden(SquarePrefab, par);
    }

    public Transform CircleLaden(Circle_DataModel par)
    {
        return zeichnungLaden(CirclePrefab, par);
    }

    public Transform DrawTextLaden(DrawText_DataModel par)
    {
        return zeichnungLaden(DrawTextPrefab, par);
    }

    private Transform zeichnungLaden(GameObject parPrefab, DrawElement par)
    {
        Transform tr = spawnen(parPrefab, par, 0f, 0f, 0f);
        tr.GetComponent<Zeichnung>().Initialisieren(par);
        return tr;
    }

    /// <summary>
    /// Spawns a player at its start and turns its body; the path notation is added by the caller
    /// waypoint by waypoint.
    /// </summary>
    public Transform FeldspielerLaden(Spieler_DataModel par, Vector3 parPosition, float parKoerperRotation)
    {
        Transform tr = spawnen(SpielerPrefab, par, parPosition.x, parPosition.z, 0f);
        tr.localPosition = parPosition;
        tr.GetComponent<Spieler>().Initialisieren(par);
        tr.Find("Container/Body").localEulerAngles = new Vector3(0f, parKoerperRotation, 0f);
        tr.Find("Container/Blick").GetComponent<BlickVerhalten>().SetAufBodyRotation();
        return tr;
    }

    public Spieler GetSpieler(short parID)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            if (spieler.GetSpielerID() == parID)
            {
                return spieler;
            }
        }
        return null;
    }

    public Transform GetPuck(short parID)
    {
        foreach (Puck puck in GetComponentsInChildren<Puck>())
        {
            if (puck.GetPuckID() == parID)
            {
                return puck.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// A loose puck near the given world position on the ice, or null.
    /// </summary>
    public Transform CheckObFreierPuckInDerNaehe(Vector3 parPosition)
    {
        foreach (Puck puck in GetComponentsInChildren<Puck>())
        {
            Vector3 abstand = puck.transform.position - parPosition;
            abstand.y = 0f;
            if (puck.GetFrei() && abstand.magnitude < PUCK_AUFNAHME_DISTANZ)
            {
                return puck.transform;
            }
        }
        return null;
    }

    public float GetMaxZeit()
    {
        return maxZeit;
    }

    public void SetMaxZeit(float par)
    {
        maxZeit = par;
        DrawElement.SetDrillEnde(maxZeit);
    }

    /// <summary>
    /// The drill lasts until the last player arrives, the last puck lands and the last drawing
    /// appears or ends on an edited end.
    /// </summary>
    public void ReCalculateMaxZeitAllerSpielerPucksUndDrawings()
    {
        float zeit = 0f;
        foreach (Spieler_DataModel spieler in spielfeldDM.SpielerListe)
        {
            zeit = Mathf.Max(zeit, spieler.GetLetzterWegpunkt().Timing);
        }
        foreach (Puck_DataModel puck in spielfeldDM.PuckListe)
        {
            foreach (PuckAnimation animation in puck.PuckAnimationen)
            {
                foreach (PuckWegpunkt wegpunkt in animation.Wegpunkte)
                {
                    zeit = Mathf.Max(zeit, wegpunkt.Timing);
                }
            }
        }
        foreach (DrawElement zeichnung in alleZeichnungsDatenmodelle())
        {
            zeit = Mathf.Max(zeit, zeichnung.StartTiming);
            if (zeichnung.EndTimingHasBeenEdited)
            {
                zeit = Mathf.Max(zeit, zeichnung.EndTiming);
            }
        }
        SetMaxZeit(zeit > 0f ? zeit : DEFAULT_ZEIT);
    }

    private List<DrawElement> alleZeichnungsDatenmodelle()
    {
        List<DrawElement> liste = new List<DrawElement>();
        liste.AddRange(spielfeldDM.LinieListe);
        liste.AddRange(spielfeldDM.SquareListe);
        liste.AddRange(spielfeldDM.CircleListe);
        liste.AddRange(spielfeldDM.TextListe);
        return liste;
    }

    public bool AnyNotationOn()
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            if (spieler.GetNotationEin())
            {
                return true;
            }
        }
        return false;
    }

    public void AlleIconsUndNotationenEinblenden(bool par)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.SetNotationEin(par);
        }
        foreach (Puck puck in GetComponentsInChildren<Puck>())
        {
            puck.SetLinienSichtbar(par);
        }
    }

    public void IconsUndNotationenEinOderAusblendenFuer(short parSpielerID)
    {
        Spieler spieler = GetSpieler(parSpielerID);
        spieler.SetNotationEin(!spieler.GetNotationEin());
    }

    public void DisableAlleSpielerCams()
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.FirstPersonCamOn(false);
        }
    }

    public void DisableAlleSpielerAussenCams()
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.ThirdPersonCamOn(false);
        }
    }

    /// <summary>
    /// Playback of one moment: players first, since their events take or release pucks, then the
    /// loose pucks, then the drawings.
    /// </summary>
    public void BewegeAlleSpielerZurZeitUndFuehreEventAusFallsDa(float parZeit)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.RunToTime(parZeit);
            spieler.DoEvent(parZeit);
            spieler.GetActiveModellAnimation().SetCurrentAnimation(parZeit);
        }
    }

    public void BewegeAlleFreienPucks(float parZeit)
    {
        foreach (Puck puck in GetComponentsInChildren<Puck>())
        {
            if (puck.GetFrei())
            {
                puck.BewegeZurZeit(parZeit);
            }
        }
    }

    public void AlleDrawingsBlendenNachTiming(float parZeit)
    {
        foreach (Zeichnung zeichnung in GetComponentsInChildren<Zeichnung>())
        {
            zeichnung.BlendenNachTiming(parZeit);
        }
    }

    public void SetzeAllesAufStart()
    {
        BewegeAlleSpielerZurZeitUndFuehreEventAusFallsDa(0f);
        BewegeAlleFreienPucks(0f);
        AlleDrawingsBlendenNachTiming(0f);
    }

    public void IniziereAlleSpielerAnimationen(bool par)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.GetActiveModellAnimation().InitAnimationDetails(false);
            if (par)
            {
                spieler.GetActiveModellAnimation().InitAnimationDetails(true);
            }
        }
    }

    public void SetAllePucksAufPlay(bool par)
    {
        foreach (Puck puck in GetComponentsInChildren<Puck>())
        {
            puck.SetAufPlay(par);
        }
    }

    public void AktiviereAlleDrawings(bool par)
    {
        foreach (Zeichnung zeichnung in GetComponentsInChildren<Zeichnung>())
        {
            zeichnung.Aktivieren(par);
        }
    }

    /// <summary>
    /// For the picture taken on exit only the drawings marked ShowOnExit stay visible.
    /// </summary>
    public void DrawingsFuerExitZeigen()
    {
        foreach (Zeichnung zeichnung in GetComponentsInChildren<Zeichnung>())
        {
            zeichnung.FuerExitZeigen();
        }
    }

    public void AlleSpielerBlickeVerhaltenAufPlay(bool par)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            BlickVerhalten blick = spieler.transform.Find("Container/Blick").GetComponent<BlickVerhalten>();
            blick.SetAufBodyRotation();
            blick.SetPlayDampingOn(par);
        }
    }

    public void AlleEventIconsAufBold(bool par)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.GetSpielerAnimation().SetIconsBold(par);
        }
    }

    public void SetzeAlleSpielerOrientierungenNachOben(bool par)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.SetOrientierungNachOben(par);
        }
    }

    public void SetzeAlleDrawingHandlesNachOben(bool par)
    {
        foreach (Zeichnung zeichnung in GetComponentsInChildren<Zeichnung>())
        {
            zeichnung.SetHandlesNachOben(par);
        }
    }

    /// <summary>
    /// Greys every player but one (-1 greys them all) and every drawing, so the one being edited
    /// stands out.
    /// </summary>
    public void SetzeAlleSpielerUndObjekteAufGrauAusserSpieler(bool parGrau, short parAusserSpielerID)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            if (spieler.GetSpielerID() != parAusserSpielerID)
            {
                spieler.SetFarbeGrau(parGrau);
            }
        }
        foreach (Zeichnung zeichnung in GetComponentsInChildren<Zeichnung>())
        {
            zeichnung.SetGrau(parGrau);
        }
    }

    public void SetzeTaktikLinienAufSchwarz(bool par)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.GetSpielerAnimation().SetLinienSchwarz(par);
        }
    }

    public void AllePucksVisible(bool par)
    {
        foreach (Puck puck in GetComponentsInChildren<Puck>())
        {
            puck.SetSichtbar(par);
        }
    }

    public void BewegeSpielerVorwaertsZurZeit(float parZeit, short parSpielerID)
    {
        GetSpieler(parSpielerID).RunToTime(parZeit);
    }

    public void BewegeAlleSpielerVorwaertsZurZeitAusser(float parZeit, short parAusserSpielerID)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            if (spieler.GetSpielerID() != parAusserSpielerID)
            {
                spieler.RunToTime(parZeit);
            }
        }
    }

    public void BewegeAlleTimingSchattenVorwaertsZurZeitAusser(float parZeit, short parAusserSpielerID)
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            if (spieler.GetSpielerID() != parAusserSpielerID)
            {
                spieler.MoveTimingSchattenToTime(parZeit);
            }
        }
    }

    /// <summary>
    /// The editing picture: every player at the end of its path with its puck, in colour, with the
    /// timing shadow under it.
    /// </summary>
    public void AlleSpielerBackToEditorState()
    {
        foreach (Spieler spieler in GetComponentsInChildren<Spieler>())
        {
            spieler.UnselectPlayerDisableCamSetToEndPosAndRotAndHandlePuck();
            spieler.TimingSchattenReset();
            spieler.SetFarbeGrau(false);
        }
        BewegeAlleFreienPucks(maxZeit);
        AktiviereAlleDrawings(true);
    }
}
