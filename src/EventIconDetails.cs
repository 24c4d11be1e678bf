/*
 * Decides which option buttons a selected icon shows, lays them out in a row, and turns button
 * presses into edits of a player's waypoint event or of a drawing's fade flags. SetupForPlayer or
 * SetupForDrawing must run first: they fill the option list and set the waypoint or drawing that
 * later presses edit. PlaceOptionsAndNavis then positions the buttons. Turn, shot and fade edits
 * each add a record built from the board data. The arrow handlers hand the selection to the
 * neighbouring icon on the same timing line.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The details shown above a selected EventIcon: option buttons named after their OptionType
/// (remove the last event, turn left or right, shot type, fade in or out) and the arrows
/// "NaviBack" and "NaviForward" to the neighbouring icons. The buttons' GUI_TouchReceivers call
/// the *_Select methods.
/// </summary>
public class EventIconDetails : MonoBehaviour
{
    /// <summary>
    /// Distance between two buttons in the row.
    /// </summary>
    public float Abstand = 1f;

    /// <summary>
    /// The order of this list sets each button's slot in the row.
    /// </summary>
    private readonly List<OptionType> optionen = new List<OptionType>();
    /// <summary>
    /// Only one of wegpunkt and element is set at a time; each Setup method clears the other.
    /// </summary>
    private SpielerWegpunkt wegpunkt;
    private DrawElement element;
    /// <summary>
    /// Tells whether the icon marks the start or the end of the drawing, which decides which fade
    /// flag is edited.
    /// </summary>
    private bool istStart;

    public void SetupForPlayer(SpielerWegpunkt parWegpunkt, bool parIstLetzter)
    {
        wegpunkt = parWegpunkt;
        element = null;
        optionen.Clear();
        // Only turn and shot events get type options; a plain DREHEN offers both turn directions.
        switch (parWegpunkt.SpielerEvent.OnIceEventType)
        {
            case OnIceEventType.DREHEN:
            case OnIceEventType.DREHEN_LINKS:
            case OnIceEventType.DREHEN_RECHTS:
                optionen.Add(OptionType.LEFT_TURN);
                optionen.Add(OptionType.RIGHT_TURN);
                break;
            case OnIceEventType.SCHUSS_GEZOGEN:
            case OnIceEventType.SCHUSS_SNAP:
            case OnIceEventType.SCHUSS_SLAP:
            case OnIceEventType.SCHUSS_BACKHAND:
                optionen.Add(OptionType.WRIST);
                optionen.Add(OptionType.SNAP);
                optionen.Add(OptionType.SLAP);
                optionen.Add(OptionType.BACKHAND);
                break;
        }
        // Removal is offered only on the last waypoint, and never on the one with Index 0.
        if (parIstLetzter && parWegpunkt.Index > 0)
        {
            optionen.Add(OptionType.REMOVE);
        }
    }

    public void SetupForDrawing(DrawElement parElement, bool parIstStart)
    {
        wegpunkt = null;
        element = parElement;
        istStart = parIstStart;
        optionen.Clear();
        // The button offers the opposite of the current state: if fading is on, FADE_OFF is shown.
        optionen.Add(fadeAn() ? OptionType.FADE_OFF : OptionType.FADE_ON);
    }

    private bool fadeAn()
    {
        return istStart ? element.StartFade : element.EndFade;
    }

    /// <summary>
    /// Shows the buttons that apply, centred in a row, with the arrows at both ends.
    /// </summary>
    public void PlaceOptionsAndNavis()
    {
        // With two options and Abstand 1, links is -1.5, the buttons sit at -0.5 and 0.5, and the
        // arrows sit at -1.5 and 1.5.
        float links = -(optionen.Count + 1) * Abstand / 2f;
        // A child named after every OptionType value must exist. Hidden options get IndexOf -1 and
        // end up at links.
        foreach (OptionType option in System.Enum.GetValues(typeof(OptionType)))
        {
            Transform knopf = transform.Find(option.ToString());
            knopf.gameObject.SetActive(optionen.Contains(option));
            knopf.localPosition = new Vector3(links + (optionen.IndexOf(option) + 1) * Abstand, knopf.localPosition.y, knopf.localPosition.z);
        }
        Transform zurueck = transform.Find("NaviBack");
        zurueck.localPosition = new Vector3(links, zurueck.localPosition.y, zurueck.localPosition.z);
        Transform vor = transform.Find("NaviForward");
        vor.localPosition = new Vector3(-links, vor.localPosition.y, vor.localPosition.z);
    }

    public void ActivateNavis(bool parIstErstes, bool parIstLetztes)
    {
        transform.Find("NaviBack").gameObject.SetActive(!parIstErstes);
        transform.Find("NaviForward").gameObject.SetActive(!parIstLetztes);
    }

    private EventIcon icon()
    {
        return transform.parent.GetComponent<EventIcon>();
    }

    /// <summary>
    /// Gives the event of the waypoint another type and records it under the given record type.
    /// </summary>
    private void ereignisAendern(OnIceEventType parTyp, RecordType parRecordTyp)
    {
        // GetSpielfeldDM is read after the type change, so the record is built from the edited
        // state.
        SpielerAnimation animation = icon().GetRefAnimation();
        animation.EreignisTypAendern(wegpunkt, parTyp);
        icon().SetIcon(parTyp);
        SpielfeldLogik spielfeld = Singleton<SpielfeldLogik>.Instance;
        spielfeld.GetAufnahmen().MakeNewRecord(new Record(parRecordTyp, animation.GetSpielerID(), spielfeld.GetSpielfeldDM()));
    }

    public void LeftTurn_Select()
    {
        ereignisAendern(OnIceEventType.DREHEN_LINKS, RecordType.EDIT_TURN_TO_LEFT);
    }

    public void RightTurn_Select()
    {
        ereignisAendern(OnIceEventType.DREHEN_RECHTS, RecordType.EDIT_TURN_TO_RIGHT);
    }

    public void Wrist_Select()
    {
        ereignisAendern(OnIceEventType.SCHUSS_GEZOGEN, RecordType.EDIT_SHOT_TO_WRIST);
    }

    public void Snap_Select()
    {
        ereignisAendern(OnIceEventType.SCHUSS_SNAP, RecordType.EDID_SHOT_TO_SNAP);
    }

    public void Slap_Select()
    {
        ereignisAendern(OnIceEventType.SCHUSS_SLAP, RecordType.EDIT_SHOT_TO_SLAP);
    }

    public void Backhand_Select()
    {
        ereignisAendern(OnIceEventType.SCHUSS_BACKHAND, RecordType.EDIT_SHOT_TO_BACKHAND);
    }

    public void Remove_Select()
    {
        // Removal goes through RecordActionLogic rather than through this icon's waypoint.
        Singleton<RecordActionLogic>.Instance.LetztenWegEntfernen();
    }

    public void FadeOn_Select()
    {
        fadeSetzen(true);
    }

    public void FadeOff_Select()
    {
        fadeSetzen(false);
    }

    private void fadeSetzen(bool par)
    {
        if (istStart)
        {
            element.StartFade = par;
        }
        else
        {
            element.EndFade = par;
        }
        // Rebuilding the options flips the shown button between fade on and fade off.
        SetupForDrawing(element, istStart);
        PlaceOptionsAndNavis();

        RecordType recordTyp;
        switch (icon().GetDrawingType())
        {
            case DrawingType.Square:
                recordTyp = RecordType.EDIT_EVENT_FADE_SQUARE;
                break;
            case DrawingType.Circle:
                recordTyp = RecordType.EDIT_EVENT_FADE_CIRCLE;
                break;
            case DrawingType.Text:
                recordTyp = RecordType.EDIT_EVENT_FADE_TEXT;
                break;
            // Lines, and any drawing type not listed above, are recorded as a line fade.
            default:
                recordTyp = RecordType.EDIT_EVENT_FADE_LINE;
                break;
        }
        SpielfeldLogik spielfeld = Singleton<SpielfeldLogik>.Instance;
        // Fade records carry the drawing's ID, while event edits carry the player's ID.
        spielfeld.GetAufnahmen().MakeNewRecord(new Record(recordTyp, element.DrawingID, spielfeld.GetSpielfeldDM()));
    }

    public void NaviBack_Select()
    {
        naechstesIconWaehlen(-1);
    }

    public void NaviForward_Select()
    {
        naechstesIconWaehlen(1);
    }

    private void naechstesIconWaehlen(int parRichtung)
    {
        TimingLine timingLine = icon().GetTimingLine();
        EventIcon ziel = timingLine.GetEventIcon(icon().GetIndex() + parRichtung);
        // Every icon is deactivated first, so only the target stays selected.
        timingLine.AlleIconsAufInactive();
        ziel.EventIconSelected(true);
    }
}
