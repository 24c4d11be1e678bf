using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The timing bar of the recording mode. It shows the events of the selected player, or the start
/// and end of the selected drawing, as EventIcons that can be dragged in time, with the player's
/// preview icon at its end, a marker under the selected icon ("Select") and a red zone ("RedZone")
/// over the time the player or drawing takes. Its knob is the TimingCheckLogic.
/// </summary>
public class TimingLine : TimeLine
{
    public GameObject EventIconPrefab;
    /// <summary>
    /// Thrown over the last icon when the end of a path becomes a timing point; it grows and
    /// destroys itself (IconScaler).
    /// </summary>
    public GameObject ExplosionPrefab;

    private readonly List<EventIcon> eventIcons = new List<EventIcon>();
    private Spieler spielerScript;

    public bool InteractionOn { get; set; }

    /// <summary>
    /// The knob belongs to TimingCheckLogic here, so the slider dragging of TimeLine is off.
    /// </summary>
    protected override void Update()
    {
    }

    /// <summary>
    /// Shows the events of a player, one icon for each waypoint with an event.
    /// </summary>
    public void SpielerLaden(Spieler parSpieler)
    {
        Leeren();
        spielerScript = parSpieler;
        short index = 0;
        foreach (SpielerWegpunkt wegpunkt in parSpieler.GetSpielerDM().SpielerWegpunkte)
        {
            if (wegpunkt.SpielerEvent.GetNotationIstIcon())
            {
                neuesIcon().InitForPlayer(this, parSpieler.GetSpielerAnimation(), wegpunkt, index);
                index++;
            }
        }
        transform.Find("PreviewIcon").GetComponent<VorschauIcon>().SetSpieler(parSpieler);
        transform.Find("PreviewIcon").gameObject.SetActive(true);
        VorschauIconPositionierenBei(parSpieler.GetMaxZeit(), GetSpielfeldScript().GetMaxZeit());
        UpdatePlayBarRedZoneUsingActualMaxZeitAnd(parSpieler.GetStartZeit(), parSpieler.GetMaxZeit());
    }

    /// <summary>
    /// Shows the start (index 0) and end (index 1) of a drawing.
    /// </summary>
    public void DrawingLaden(DrawElement parElement, DrawingType parTyp)
    {
        Leeren();
        neuesIcon().InitForDrawing(0, this, parElement, parTyp);
        neuesIcon().InitForDrawing(1, this, parElement, parTyp);
        UpdatePlayBarRedZoneUsingActualMaxZeitAnd(parElement.StartTiming, parElement.GetEffektiveEndZeit());
    }

    private EventIcon neuesIcon()
    {
        EventIcon icon = Instantiate(EventIconPrefab).GetComponent<EventIcon>();
        icon.transform.SetParent(transform, false);
        eventIcons.Add(icon);
        return icon;
    }

    public void Leeren()
    {
        foreach (EventIcon icon in eventIcons)
        {
            icon.transform.SetParent(null, false);
            Destroy(icon.gameObject);
        }
        eventIcons.Clear();
        spielerScript = null;
        transform.Find("PreviewIcon").gameObject.SetActive(false);
        UpdatePlayBarRedZoneUsingActualMaxZeitAnd(0f, 0f);
    }

    public void TimingLineNeuLadenFuerBestehendenSpieler()
    {
        SpielerLaden(spielerScript);
    }

    public void AlleIconsAufInactive()
    {
        foreach (EventIcon icon in eventIcons)
        {
            icon.EventIconSelected(false);
        }
    }

    public int AnzahlEventIcons()
    {
        return eventIcons.Count;
    }

    public Vector3 GetEventIconPos(int parIndex)
    {
        return eventIcons[parIndex].transform.localPosition;
    }

    public EventIcon GetEventIcon(int parIndex)
    {
        return eventIcons[parIndex];
    }

    public bool IsTimingCheckerLogicAktive()
    {
        return transform.Find("TimePassedButton").GetComponent<TimingCheckLogic>().IstAktiv();
    }

    public Spieler GetSpielerScript()
    {
        return spielerScript;
    }

    public SpielfeldLogik GetSpielfeldScript()
    {
        return Singleton<SpielfeldLogik>.Instance;
    }

    public void MoveVorschauIconTo(Transform parIcon)
    {
        setzeX(transform.Find("PreviewIcon"), parIcon.localPosition.x);
    }

    public void MoveVorschauSelectTo(Transform parIcon)
    {
        setzeX(transform.Find("Select"), parIcon.localPosition.x);
    }

    public void VorschauIconPositionierenBei(float parZeit, float parMaxZeit)
    {
        setzeX(transform.Find("PreviewIcon"), GetPositionFuer(parZeit / parMaxZeit));
    }

    private static void setzeX(Transform parTransform, float parX)
    {
        Vector3 position = parTransform.localPosition;
        position.x = parX;
        parTransform.localPosition = position;
    }

    /// <summary>
    /// Spans the red zone from one time to another on the bar of the drill's current length.
    /// </summary>
    public void UpdatePlayBarRedZoneUsingActualMaxZeitAnd(float parStart, float parEnde)
    {
        float maxZeit = GetSpielfeldScript().GetMaxZeit();
        float von = GetPositionFuer(parStart / maxZeit);
        float bis = GetPositionFuer(parEnde / maxZeit);
        Transform zone = transform.Find("RedZone");
        setzeX(zone, (von + bis) / 2f);
        zone.localScale = new Vector3(bis - von, zone.localScale.y, zone.localScale.z);
    }

    public void ExplosionsIconWerfenBeimLetztenEventIcon()
    {
        Transform explosion = Instantiate(ExplosionPrefab).transform;
        explosion.SetParent(transform, false);
        explosion.localPosition = GetEventIconPos(eventIcons.Count - 1);
        explosion.GetComponent<IconScaler>().ScaleToDragSize(5f);
    }
}
