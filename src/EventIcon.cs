/*
 * Shows one event on a timing line and lets the user select it and drag it to a new time, either
 * for a player waypoint event or for the start or end of a drawing element. Its horizontal
 * position is the event time divided by GetMaxZeit, mapped between the parent TimeLine's start and
 * end button positions. InitForDrawing or InitForPlayer must run first, because they call init,
 * which fills the input, field and TimeLine references that Update reads. Update then runs a state
 * machine: INACTIVE goes to SELECTED on a tap on this icon, SELECTED goes to DRAGGED when a drag
 * starts, and DRAGGED goes back to SELECTED on release. On release after a real move, the new time
 * is written back to the drawing element or spread over the player's waypoints, and a Record is
 * stored.
 */
using UnityEngine;


public class EventIcon : MonoBehaviour
{
    /// <summary>
    /// Sprites set in the inspector; SetIcon picks one of them for the event type, and the four
    /// shot types share SchussGezogenIcon.
    /// </summary>
    public Sprite StartIcon;
    public Sprite TurnIcon;
    public Sprite TimingIcon;
    public Sprite SchussGezogenIcon;
    public Sprite PuckAufnahmeIcon;
    public Sprite DumpInIcon;
    public Sprite PassIcon;
    public Sprite EndeIcon;
    public Sprite TurnLeftIcon;
    public Sprite TurnRightIcon;
    /// <summary>
    /// Prefab that SpeedIconsVisible clones for the two speed labels shown while a player icon is
    /// being dragged.
    /// </summary>
    public GameObject SpeedIcon;

    /// <summary>
    /// speedIcon1 sits halfway to the previous icon and speedIcon2 halfway to the next one; they
    /// only exist between SpeedIconsVisible(true) and SpeedIconsVisible(false).
    /// </summary>
    GameObject speedIcon1;
    GameObject speedIcon2;

    /// <summary>
    /// Local position buffer written to transform.localPosition: x encodes the time, y lifts the
    /// icon slightly, and z is the stacking depth (startIconZ at rest, -3 while selected).
    /// </summary>
    private Vector3 iconPos = new Vector3(0, 0.015f, 0);
    private float startIconZ;
    private SpielfeldLogik spielfeldScript;
    /// <summary>
    /// Local x positions that stand for time 0 and for GetMaxZeit; they are copied once in init and
    /// are not refreshed afterwards.
    /// </summary>
    private float timingLineStartPos;
    private float timingLineEndPos;
    /// <summary>
    /// Last max time seen; Update compares it with GetMaxZeit on idle frames and repositions the
    /// icon when the two differ.
    /// </summary>
    private float oldMaxZeit;
    private SpielerWegpunkt refWegpunkt;
    private SpielerAnimation refAnimation;
    private DrawElement refDrawElement;
    private ScreenTouchObjectHit screenTouchScript;
    private InputHandler inputScript;
    private float xValue;
    /// <summary>
    /// Pointer world x from the previous drag frame; each frame's difference to newMouseX gives the
    /// move.
    /// </summary>
    private float mouseX;
    private float newMouseX;
    private float dragDistance;
    /// <summary>
    /// x scale of the CreatorGUI object, used to turn a world-space pointer move into the icon's
    /// local units.
    /// </summary>
    private float guiXskallierung;
    /// <summary>
    /// Drag bounds in local x, computed once when a drag starts and not recomputed while max time
    /// grows during the drag.
    /// </summary>
    private float possibleDragToStartPos;
    private float possibleDragToEndPos;
    private IconState iconState;
    private TimingLine timinglineScirpt;
    private bool dragable;
    private OnIceEventType type;
    /// <summary>
    /// Position of this icon on its timing line; in drawing mode 0 means the start icon and 1 the
    /// end icon.
    /// </summary>
    private short index;
    private EventIconDetails detailsScript;
    /// <summary>
    /// Set once the pointer actually moves during a drag; only then does release write times back
    /// and create a Record.
    /// </summary>
    private bool iconMoved;
    /// <summary>
    /// Chooses between the drawing path (refDrawElement) and the player path (refWegpunkt and
    /// refAnimation) throughout the class.
    /// </summary>
    private bool isForDrawing;
    private bool isStartDrawingEvent;
    private float drawingEventTime;
    private DrawingType drawingType;


    /// <summary>
    /// Shared setup for both init methods. It needs a parent with a TimeLine component and children
    /// named Details, Frame and Spitz. It must run before any positioning, because
    /// SetPositionOnTimingLine reads the start and end positions and oldMaxZeit set here. Frame and
    /// Spitz are hidden here and shown only by EventIconSelected(true).
    /// </summary>
    void init()
    {
        screenTouchScript = new ScreenTouchObjectHit("CreatorGUICamCustom");
        inputScript = Singleton<InputHandler>.Instance;
        spielfeldScript = Singleton<SpielfeldLogik>.Instance;
        oldMaxZeit = spielfeldScript.GetMaxZeit();
        timingLineStartPos = transform.parent.GetComponent<TimeLine>().TimeButtonStartPos;
        timingLineEndPos = transform.parent.GetComponent<TimeLine>().TimeButtonEndPos;
        detailsScript = transform.Find("Details").GetComponent<EventIconDetails>();
        transform.Find("Frame").GetComponent<Renderer>().enabled = false;
        transform.Find("Spitz").GetComponent<Renderer>().enabled = false;
        transform.localEulerAngles = new Vector3(270, 0, 0);

        iconState = IconState.INACTIVE;
        guiXskallierung = Singleton<CreatorGUI>.Instance.transform.localScale.x;
    }

    /// <summary>
    /// Sets the icon up as the start (index 0) or end (index 1) of a drawing element and places it
    /// at that time. Any other index only prints a message, leaving type at its default while the
    /// shared steps below still run. The element's effective end time is used rather than EndTiming
    /// directly.
    /// </summary>
    public void InitForDrawing(short parIndex, TimingLine parTimingLine, DrawElement parDrawElement, DrawingType parType)
    {
        isForDrawing = true;

        init();

        timinglineScirpt = parTimingLine;
        refDrawElement = parDrawElement;
        drawingType = parType;

        index = parIndex;
        // Each later index sits 0.1 further back in z, so index 0 rests at -0.3 and index 1 at
        // -0.4, and icons do not fight for depth.
        startIconZ = -0.3f - index * 0.1f;
        iconPos.z = startIconZ;

        if (index == 0)
        {
            type = OnIceEventType.START;
            // Example: StartTiming 2 with oldMaxZeit 10 gives the fraction 0.2, so the icon sits
            // 20% of the way from the start position to the end position.
            SetPositionOnTimingLine(parDrawElement.StartTiming / oldMaxZeit);
            displayEventTime(parDrawElement.StartTiming);
            detailsScript.SetupForDrawing(parDrawElement, true);

            isStartDrawingEvent = true;
        }
        else if (index == 1)
        {
            type = OnIceEventType.ENDE;
            SetPositionOnTimingLine(parDrawElement.GetEffektiveEndZeit() / oldMaxZeit);
            displayEventTime(parDrawElement.GetEffektiveEndZeit());
            detailsScript.SetupForDrawing(parDrawElement, false);

            isStartDrawingEvent = false;
        }
        else
            print("falscher index gesetzt!");

        // The details panel is laid out while it is still active and then hidden; it and the time
        // text only appear once the icon is selected.
        detailsScript.PlaceOptionsAndNavis();
        dragable = true;
        SetIcon(type);
        detailsScript.gameObject.SetActive(false);
        transform.Find("Icon/Time").GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Sets the icon up for one waypoint of a player animation: the event type and time come from
    /// the waypoint, and details are told whether it is the animation's last waypoint.
    /// </summary>
    public void InitForPlayer(TimingLine parTimingLine, SpielerAnimation parAnimation, SpielerWegpunkt parWegpunkt, short parIndex)
    {
        isForDrawing = false;

        init();

        timinglineScirpt = parTimingLine;
        refAnimation = parAnimation;
        index = parIndex;

        
        // Same depth stacking as for drawings, e.g. index 3 rests at z -0.6.
        startIconZ = -0.3f - index * 0.1f;
        iconPos.z = startIconZ;

        refWegpunkt = parWegpunkt;

        type = refWegpunkt.SpielerEvent.OnIceEventType;
        SetPositionOnTimingLine(refWegpunkt.Timing / oldMaxZeit);
        displayEventTime(refWegpunkt.Timing);

        detailsScript.SetupForPlayer(refWegpunkt, parAnimation.IstWegpunktDerLetzte(refWegpunkt.Index));
        detailsScript.PlaceOptionsAndNavis();

        // Only a START icon shows the player's number text, taken from the animation.
        if (refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.START)
        {
            transform.Find("Nummer").GetComponent<Renderer>().enabled = true;
            transform.Find("Nummer").GetComponent<TextMesh>().text = refAnimation.GetSpielerIconNummer();
        }

        // These seven event types are locked in time: the icon cannot be dragged and gets colour
        // 2. Every other type stays draggable.
        if (refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.PASS ||
            refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.PUCK_AUFNAHME ||
            refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.SCHUSS_GEZOGEN ||
            refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.SCHUSS_SNAP ||
            refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.SCHUSS_SLAP ||
            refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.SCHUSS_BACKHAND ||
            refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.PUCK_DUMP_IN)
        {
            dragable = false;
            transform.Find("Icon").GetComponent<ColorSetter>().SetUnitySpriteColor(2);
        }
        else
        {
            dragable = true;
        }


        SetIcon(type);
        detailsScript.gameObject.SetActive(false);
        transform.Find("Icon/Time").GetComponent<Renderer>().enabled = false;
    }


    /// <summary>
    /// Called once per frame; the behaviour depends entirely on iconState. Every icon on the line
    /// runs this, so one tap is handled by all of them.
    /// </summary>
    void Update()
    {
        switch (iconState)
        {
            case IconState.INACTIVE:
                {
                    // A click or tap casts a ray; if it hits nothing, the method returns early and
                    // no icon changes state.
                    if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED ||
                        inputScript.GetCurrentTouchEvent() == TouchEvent.TAP)
                    {
                        if (!screenTouchScript.CheckIfRayHitSomething())
                            return;

                        // The hit icon first sets every icon on the line inactive, then selects
                        // itself. Every other icon that sees the same hit deselects itself.
                        if (screenTouchScript.GetHitTransform() == transform)
                        {
                            timinglineScirpt.AlleIconsAufInactive();
                            EventIconSelected(true);
                            iconMoved = false;
                        }
                        else
                        {
                            EventIconSelected(false);
                        }
                    }
                    else//irgendwas anderes aber nicht input --> test ob die Zeit sich verändert hat!
                    {
                        // With no new input, the icon checks whether the max time changed and then
                        // recomputes its position from its stored time. Example: a time of 5 sits
                        // at 0.5 of the line with max 10, and slides to 0.25 when max becomes 20.
                        if (oldMaxZeit != spielfeldScript.GetMaxZeit())
                        {
                            oldMaxZeit = spielfeldScript.GetMaxZeit();

                            if (isForDrawing)
                            {
                                if (isStartDrawingEvent)
                                    SetPositionOnTimingLine(refDrawElement.StartTiming / oldMaxZeit);
                                else
                                    SetPositionOnTimingLine(refDrawElement.GetEffektiveEndZeit() / oldMaxZeit);
                            }
                            else
                                SetPositionOnTimingLine(refWegpunkt.Timing / oldMaxZeit);
                        }
                    }
                    break;
                }
            // A drag starts only when all of these hold: the pointer drags or holds on this very
            // icon, the timing checker logic on the line is off, and the icon is draggable.
            case IconState.SELECTED:
                {
                    if ((inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG ||
                        inputScript.GetCurrentTouchEvent() == TouchEvent.HOLD ||
                        inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG) &&
                            screenTouchScript.CheckIfRayHitSomething() &&
                            !timinglineScirpt.IsTimingCheckerLogicAktive() &&
                            screenTouchScript.GetHitTransform() == transform &&
                            dragable)
                    {
                        // Enter drag mode: the record-action GUI gets its cancel/OK selection,
                        // event manipulation is flagged, and the icon is recoloured and scaled.
                        // The pointer x is stored as the reference for the first move.
                        Singleton<RecordActionGUI>.Instance.RA_Cancel_Select();
                        Singleton<RecordActionGUI>.Instance.RA_OK_Select();

                        Singleton<RecordActionLogic>.Instance.SetEventManipulation(true);
                        timinglineScirpt.InteractionOn = true;
                        transform.Find("Icon").GetComponent<ColorSetter>().SetUnitySpriteColor(3);
                        transform.Find("Icon").GetComponent<IconScaler>().ScaleToDragSize(5);
                        detailsScript.gameObject.SetActive(false);
                        mouseX = screenTouchScript.GetCam().ScreenToWorldPoint(Input.mousePosition).x;
                        iconState = IconState.DRAGGED;

                        // Drawing bounds keep at least 0.3 seconds between start and end. The
                        // start can range from 0 to end minus 0.3, and the end from start plus 0.3
                        // to max time.
                        if (isForDrawing)
                        {
                            if (isStartDrawingEvent)
                            {
                                possibleDragToStartPos = getPositionOnTimingLineFor(0);
                                possibleDragToEndPos = getPositionOnTimingLineFor(refDrawElement.GetEffektiveEndZeit() - 0.3f);
                            }
                            else
                            {
                                possibleDragToStartPos = getPositionOnTimingLineFor(refDrawElement.StartTiming + 0.3f);
                                possibleDragToEndPos = getPositionOnTimingLineFor(spielfeldScript.GetMaxZeit());
                            }

                            // -1 is passed where the player branch passes a player ID.
                            spielfeldScript.SetzeAlleSpielerUndObjekteAufGrauAusserSpieler(true, -1);
                        }
                        else
                        {
                            // A player icon stays 0.1 seconds after the previous event waypoint,
                            // or from 0 for START. It also stays 0.1 before the next event
                            // waypoint, or up to max time for the animation's last waypoint.
                            if (refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.START)
                            {
                                possibleDragToStartPos = getPositionOnTimingLineFor(0);
                            }
                            else
                            {
                                possibleDragToStartPos = getPositionOnTimingLineFor(refAnimation.GetVorherigenSpielerWegpunktMitEvent(refWegpunkt.Index).Timing + 0.1f);
                            }

                            if (refWegpunkt.Index == refAnimation.GetLetzterWegpunktDM().Index)
                            {
                                possibleDragToEndPos = getPositionOnTimingLineFor(spielfeldScript.GetMaxZeit());
                            }
                            else
                            {
                                possibleDragToEndPos = getPositionOnTimingLineFor(refAnimation.GetNaechstenSpielerWegpunktMitEvent(refWegpunkt.Index).Timing - 0.1f);
                            }

                            // Speed labels are created and the dragged player is moved to this
                            // waypoint's time, so the field shows the moment being edited.
                            SpeedIconsVisible(true);
                            spielfeldScript.SetzeAlleSpielerUndObjekteAufGrauAusserSpieler(true, refAnimation.GetSpielerID());
                            spielfeldScript.BewegeSpielerVorwaertsZurZeit(refWegpunkt.Timing, refAnimation.GetSpielerID());
                            Singleton<RecordActionLogic>.Instance.GetSelectedSpielerScript().SetzeMarkerIconPosition(true);
                        }

                        // Tactic lines are set black and pucks hidden for the whole drag; the
                        // release branch reverses both.
                        spielfeldScript.SetzeTaktikLinienAufSchwarz(true);
                        spielfeldScript.AllePucksVisible(false);
                    }
                    break;
                }
            // While fewer than two touches are down and the pointer keeps dragging, the icon
            // follows it. A second finger ends the drag through the release branch.
            case IconState.DRAGGED:
                {
                    if (Input.touchCount < 2 &&
                        (inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG ||
                        inputScript.GetCurrentTouchEvent() == TouchEvent.HOLD ||
                        inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG))
                    {
                        newMouseX = screenTouchScript.GetCam().ScreenToWorldPoint(Input.mousePosition).x;

                        // Example: the pointer moves 0.5 world units with guiXskallierung 0.5, so
                        // the icon moves 1 local unit.
                        dragDistance = (newMouseX - mouseX);
                        dragDistance /= guiXskallierung;

                        if (newMouseX != mouseX)
                            iconMoved = true;

                        mouseX = newMouseX;

                        iconPos.x += dragDistance;

                        // when it trys to go to the left of the start position, 
                        // put it just on the start position
                        if (iconPos.x < possibleDragToStartPos)
                        {
                            iconPos.x = possibleDragToStartPos;
                        }

                        // when it trys to go to the right of the maximal possible position,
                        // expand or just put it back on the maximal possible position
                        else if (iconPos.x > possibleDragToEndPos)
                        {
                            if (isForDrawing)
                            {
                                if (isStartDrawingEvent)
                                {
                                    iconPos.x = possibleDragToEndPos;
                                }
                                else
                                {
                                    // when the timeline get expaned, so that it can go over max timeline
                                    if (iconPos.x > (possibleDragToEndPos + 0.1f))
                                        iconPos.x = possibleDragToEndPos + 0.1f;

                                    spielfeldScript.SetMaxZeit(spielfeldScript.GetMaxZeit() + Time.deltaTime * 2);
                                }
                            }
                            else
                            {
                                if (refWegpunkt.Index == refAnimation.GetLetzterWegpunktDM().Index)
                                {
                                    // when the timeline get expaned, so that it can go over max timeline
                                    if (iconPos.x > (possibleDragToEndPos + 0.1f))
                                        iconPos.x = possibleDragToEndPos + 0.1f;

                                    spielfeldScript.SetMaxZeit(spielfeldScript.GetMaxZeit() + Time.deltaTime * 2);
                                }
                                else
                                {
                                    iconPos.x = possibleDragToEndPos;
                                }
                            }
                        }


                        transform.localPosition = iconPos;

                        // Live preview for drawings: the time text and all timing shadows follow
                        // the dragged time, and the red zone spans from the element's start to its
                        // end with the moving side replaced.
                        if (isForDrawing)
                        {
                            displayEventTime(getTimeForASpecificPositionOnTheTimingLine(iconPos.x));
                            spielfeldScript.BewegeAlleTimingSchattenVorwaertsZurZeitAusser(getTimeForASpecificPositionOnTheTimingLine(iconPos.x), -1);
                            if (isStartDrawingEvent)
                                timinglineScirpt.UpdatePlayBarRedZoneUsingActualMaxZeitAnd(getTimeForASpecificPositionOnTheTimingLine(iconPos.x),
                                    refDrawElement.GetEffektiveEndZeit());
                            else
                                timinglineScirpt.UpdatePlayBarRedZoneUsingActualMaxZeitAnd(refDrawElement.StartTiming,
                                    getTimeForASpecificPositionOnTheTimingLine(iconPos.x));
                        }
                        else
                        {
                            // Live preview for players: the preview markers follow the icon, speed
                            // labels update, and other players and shadows move to the dragged
                            // time. The red zone depends on the case: with one waypoint both ends
                            // are the dragged time, START moves its left edge, and the last
                            // waypoint moves its right edge. Middle waypoints leave it unchanged.
                            timinglineScirpt.MoveVorschauIconTo(transform);
                            timinglineScirpt.MoveVorschauSelectTo(transform);
                            displayEventTime(getTimeForASpecificPositionOnTheTimingLine(iconPos.x));
                            SpeedIconPosAndTextAktualisieren();
                            spielfeldScript.BewegeAlleSpielerVorwaertsZurZeitAusser(
                                getTimeForASpecificPositionOnTheTimingLine(iconPos.x), refAnimation.GetSpielerID());
                            spielfeldScript.BewegeAlleTimingSchattenVorwaertsZurZeitAusser(
                                getTimeForASpecificPositionOnTheTimingLine(iconPos.x), refAnimation.GetSpielerID());

                            if (refAnimation.GetAnzahlWegpunkte() == 1)
                            {
                                timinglineScirpt.UpdatePlayBarRedZoneUsingActualMaxZeitAnd(
                                    getTimeForASpecificPositionOnTheTimingLine(iconPos.x),
                                    getTimeForASpecificPositionOnTheTimingLine(iconPos.x));
                            }
                            else if (refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.START)
                            {
                                timinglineScirpt.UpdatePlayBarRedZoneUsingActualMaxZeitAnd(
                                    getTimeForASpecificPositionOnTheTimingLine(iconPos.x),
                                    timinglineScirpt.GetSpielerScript().GetMaxZeit());
                            }
                            else if (refWegpunkt.Index == refAnimation.GetLetzterWegpunktDM().Index)
                            {
                                timinglineScirpt.UpdatePlayBarRedZoneUsingActualMaxZeitAnd(
                                    timinglineScirpt.GetSpielerScript().GetStartZeit(),
                                    getTimeForASpecificPositionOnTheTimingLine(iconPos.x));
                            }
                        }
                    }
                    else if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_FINISHED ||
                        inputScript.GetCurrentTouchEvent() == TouchEvent.TAP_RELEASED ||
                        Input.touchCount > 1)
                    {
                        Singleton<RecordActionLogic>.Instance.SetEventManipulation(false);

                        if (isForDrawing)
                        {
                            // Overshoot from timeline expansion is pulled back to the drag bound.
                            // For players only the last waypoint could have overshot, so only it
                            // is clamped.
                            if (iconPos.x > possibleDragToEndPos)
                                iconPos.x = possibleDragToEndPos;

                            transform.localPosition = iconPos;
                            spielfeldScript.SetzeAlleSpielerUndObjekteAufGrauAusserSpieler(false, -1);
                        }
                        else
                        {
                            // when last icon, don't go over the max timeline
                            if (refWegpunkt.Index == refAnimation.GetLetzterWegpunktDM().Index)
                                if (iconPos.x > possibleDragToEndPos)
                                    iconPos.x = possibleDragToEndPos;

                            transform.localPosition = iconPos;

                            timinglineScirpt.MoveVorschauIconTo(transform);
                            timinglineScirpt.MoveVorschauSelectTo(transform);
                            SpeedIconsVisible(false);
                            spielfeldScript.SetzeAlleSpielerUndObjekteAufGrauAusserSpieler(false, refAnimation.GetSpielerID());

                            Singleton<RecordActionLogic>.Instance.GetSelectedSpielerScript().FreePuckCheck();
                            Singleton<RecordActionLogic>.Instance.GetSelectedSpielerScript().AktiviereGUInachSpielerActions();
                        }

                        // Restore the normal look: details reappear and are re-laid out, the icon
                        // regains normal size and colour 1, and players return to editor state.
                        detailsScript.gameObject.SetActive(true);
                        detailsScript.PlaceOptionsAndNavis();

                        spielfeldScript.SetzeTaktikLinienAufSchwarz(false);
                        transform.Find("Icon").GetComponent<IconScaler>().ScaleToNormalSize(5);
                        transform.Find("Icon").GetComponent<ColorSetter>().SetUnitySpriteColor(1);
                        spielfeldScript.AlleSpielerBackToEditorState();
                        spielfeldScript.AllePucksVisible(true);

                        // Nothing is written when the pointer never moved, so a simple press and
                        // release leaves the stored times and the undo records untouched.
                        if (iconMoved)
                        {
                            if (isForDrawing)
                            {
                                // The start icon writes StartTiming, and the end icon writes
                                // EndTiming and marks it as edited. One Record of the matching
                                // MOVE_EVENT_TIMING type is stored for the drawing's ID. Any other
                                // DrawingType only prints a message and stores no record.
                                Record rec;
                                if (isStartDrawingEvent)
                                {
                                    refDrawElement.StartTiming = getTimeForASpecificPositionOnTheTimingLine(iconPos.x);
                                }
                                else
                                {
                                    refDrawElement.EndTiming = getTimeForASpecificPositionOnTheTimingLine(iconPos.x);
                                    refDrawElement.EndTimingHasBeenEdited = true;
                                }

                                if (drawingType == DrawingType.Line)
                                {
                                    rec = new Record(RecordType.MOVE_EVENT_TIMING_LINE, refDrawElement.DrawingID, spielfeldScript.GetSpielfeldDM());
                                    spielfeldScript.GetAufnahmen().MakeNewRecord(rec);
                                }
                                else if (drawingType == DrawingType.Square)
                                {
                                    rec = new Record(RecordType.MOVE_EVENT_TIMING_SQUARE, refDrawElement.DrawingID, spielfeldScript.GetSpielfeldDM());
                                    spielfeldScript.GetAufnahmen().MakeNewRecord(rec);
                                }
                                else if (drawingType == DrawingType.Circle)
                                {
                                    rec = new Record(RecordType.MOVE_EVENT_TIMING_CIRCLE, refDrawElement.DrawingID, spielfeldScript.GetSpielfeldDM());
                                    spielfeldScript.GetAufnahmen().MakeNewRecord(rec);
                                }
                                else if (drawingType == DrawingType.Text)
                                {
                                    rec = new Record(RecordType.MOVE_EVENT_TIMING_TEXT, refDrawElement.DrawingID, spielfeldScript.GetSpielfeldDM());
                                    spielfeldScript.GetAufnahmen().MakeNewRecord(rec);
                                }
                                else
                                    print("darf nicht passieren!!");
                            }
                            else
                            {
                                // For every waypoint but START, the timing of the segment from the
                                // previous event waypoint is spread between that waypoint's time
                                // and the new time. Moving an ENDE waypoint then calls
                                // RecordEndEventInTimeEventUmwandeln and reloads the timing line.
                                SpielerWegpunkt tmpWaypoint;
                                if (refWegpunkt.SpielerEvent.OnIceEventType != OnIceEventType.START)
                                {
                                    tmpWaypoint = refAnimation.GetVorherigenSpielerWegpunktMitEvent(refWegpunkt.Index);
                                    refAnimation.VerteileTimingZwischen2Wegpunkten(
                                        tmpWaypoint.Index, refWegpunkt.Index, tmpWaypoint.Timing, getTimeForASpecificPositionOnTheTimingLine(iconPos.x));

                                    if (refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.ENDE)
                                    {
                                        refAnimation.RecordEndEventInTimeEventUmwandeln();
                                        timinglineScirpt.TimingLineNeuLadenFuerBestehendenSpieler();
                                        timinglineScirpt.ExplosionsIconWerfenBeimLetztenEventIcon();
                                    }
                                }
                                // If a next event waypoint exists, its segment is spread from the
                                // new time to that waypoint's time. A START that is also the last
                                // waypoint has no segment on either side, so its Timing is set
                                // directly.
                                if (refWegpunkt.Index != refAnimation.GetLetzterWegpunktDM().Index)
                                {
                                    tmpWaypoint = refAnimation.GetNaechstenSpielerWegpunktMitEvent(refWegpunkt.Index);
                                    refAnimation.VerteileTimingZwischen2Wegpunkten(
                                        refWegpunkt.Index, tmpWaypoint.Index, getTimeForASpecificPositionOnTheTimingLine(iconPos.x), tmpWaypoint.Timing);
                                }
                                else if (refWegpunkt.SpielerEvent.OnIceEventType == OnIceEventType.START)
                                {
                                    refWegpunkt.Timing = getTimeForASpecificPositionOnTheTimingLine(iconPos.x);
                                }

                                //der letzte Wegpunkt ist bereits das Ende
                                if (refAnimation.GetLetzterWegpunktDM().SpielerEvent.GetIstEnde() &&
                                    refAnimation.GetVorherigenSpielerWegpunktMitEvent(refAnimation.GetLetzterWegpunktDM().Index) == refWegpunkt)
                                {
                                    refAnimation.RecordEndEventInTimeEventUmwandeln();
                                    timinglineScirpt.TimingLineNeuLadenFuerBestehendenSpieler();
                                    timinglineScirpt.ExplosionsIconWerfenBeimLetztenEventIcon();
                                }

                                // Each completed move of a player icon stores exactly one
                                // MOVE_EVENT_TIME record for the whole player.
                                Record rec = new Record(RecordType.MOVE_EVENT_TIME, refAnimation.GetSpielerID(), spielfeldScript.GetSpielfeldDM());
                                spielfeldScript.GetAufnahmen().MakeNewRecord(rec);
                            }

                            iconMoved = false;
                        }//end if (iconMoved)

                        // The time text is reset from the stored times, not from iconPos. After a
                        // write-back it shows the saved value, and after an unmoved drag it shows
                        // the old time again.
                        if (isForDrawing)
                        {
                            if (isStartDrawingEvent)
                            {
                                displayEventTime(refDrawElement.StartTiming);
                                spielfeldScript.BewegeAlleTimingSchattenVorwaertsZurZeitAusser(
                                    refDrawElement.StartTiming, -1);
                            }
                            else
                            {
                                displayEventTime(refDrawElement.GetEffektiveEndZeit());
                                spielfeldScript.BewegeAlleTimingSchattenVorwaertsZurZeitAusser(
                                    refDrawElement.GetEffektiveEndZeit(), -1);
                            }
                            timinglineScirpt.UpdatePlayBarRedZoneUsingActualMaxZeitAnd(refDrawElement.StartTiming,
                                refDrawElement.GetEffektiveEndZeit());
                        }
                        else
                        {
                            displayEventTime(refWegpunkt.Timing);
                            // The red zone is reset to the player's full start-to-max span, and
                            // the preview icon goes back to the player's max time.
                            timinglineScirpt.UpdatePlayBarRedZoneUsingActualMaxZeitAnd(timinglineScirpt.GetSpielerScript().GetStartZeit(),
                                timinglineScirpt.GetSpielerScript().GetMaxZeit());
                            timinglineScirpt.VorschauIconPositionierenBei(timinglineScirpt.GetSpielerScript().GetMaxZeit(), timinglineScirpt.GetSpielfeldScript().GetMaxZeit());
                            timinglineScirpt.MoveVorschauSelectTo(transform);
                            Singleton<RecordActionLogic>.Instance.GetSelectedSpielerScript().SetzeMarkerIconPosition(false, refWegpunkt.Position);
                            spielfeldScript.BewegeAlleTimingSchattenVorwaertsZurZeitAusser(refWegpunkt.Timing, refAnimation.GetSpielerID());
                        }

                        // The icon stays selected after a drag, so another drag can start without
                        // tapping again.
                        iconState = IconState.SELECTED;
                        timinglineScirpt.InteractionOn = false;
                    }
                    break;
                }
            // STAY_FIX ignores all input; only SetIconState can move the icon into or out of it.
            case IconState.STAY_FIX:
                {
                    break;
                }
            default:
                {
                    print("achtung, noch nicht definert");
                    break;
                }
        }
    }

    /// <summary>
    /// Shows or hides the selection visuals: details, time text, frame and Spitz. Selecting also
    /// moves the icon to z -3 so it draws in front, and moves all timing shadows to its event time.
    /// Deselecting returns it to INACTIVE at its resting depth startIconZ.
    /// </summary>
    public void EventIconSelected(bool par)
    {
        detailsScript.gameObject.SetActive(par);
        transform.Find("Icon/Time").GetComponent<MeshRenderer>().enabled = par;
        transform.Find("Frame").GetComponent<SpriteRenderer>().enabled = par;
        transform.Find("Spitz").GetComponent<SpriteRenderer>().enabled = par;

        if (par)
        {
            Singleton<RecordActionGUI>.Instance.RA_Cancel_Select();
            Singleton<RecordActionGUI>.Instance.RA_OK_Select();

            timinglineScirpt.MoveVorschauSelectTo(transform);

            iconState = IconState.SELECTED;
            // Navigation arrows are set by position, e.g. with 4 icons index 0 is flagged first
            // and index 3 last.
            detailsScript.ActivateNavis(index == 0, index == (timinglineScirpt.AnzahlEventIcons() - 1));
            iconPos.z = -3;
            transform.localPosition = iconPos;

            if (isForDrawing)
            {
                if (isStartDrawingEvent)
                    drawingEventTime = refDrawElement.StartTiming;
                else
                    drawingEventTime = refDrawElement.GetEffektiveEndZeit();


                spielfeldScript.BewegeAlleTimingSchattenVorwaertsZurZeitAusser(drawingEventTime, -1);
            }
            else
            {
                // when the selected event icon is the last event icon,
                // then you should also show the "delete-last-event-icon" button + corresponding record button
                if (refWegpunkt == Singleton<RecordActionLogic>.Instance.GetSelectedSpielerScript().GetSpielerDM().GetLetzterWegpunkt()) 
                {
                    Singleton<RecordActionLogic>.Instance.GetSelectedSpielerScript().SetzeMarkerIconPosition(true, refWegpunkt.Position);
                }
                else
                {
                    Singleton<RecordActionLogic>.Instance.GetSelectedSpielerScript().SetzeMarkerIconPosition(false, refWegpunkt.Position);
                    Singleton<RecordActionGUI>.Instance.Enable_Buttons(false, true, SpeedSetting.FAST, false, false,
                        false, false, false, false, spielfeldScript.GetAufnahmen().HatAufnahmen(), false, false);
                }

                spielfeldScript.BewegeAlleTimingSchattenVorwaertsZurZeitAusser(refWegpunkt.Timing, refAnimation.GetSpielerID());
            }

            return;
        }
        else
        {
            iconState = IconState.INACTIVE;
            iconPos.z = startIconZ;
            transform.localPosition = iconPos;
            return;
        }
    }

    /// <summary>
    /// Selects this icon only when it refers to the very same waypoint object, and reports whether
    /// it did, so a caller can look through the icons for a match.
    /// </summary>
    public bool SetSelectedIfReferenzWegpunkt(SpielerWegpunkt parSW)
    {
        if (parSW == refWegpunkt)
        {
            EventIconSelected(true);
            return true;
        }

        return false;
    }

    public void SetIconState(IconState par)
    {
        iconState = par;
    }

    /// <summary>
    /// Linear placement: a fraction of 0 puts the icon at the start position and 1 at the end
    /// position. Example: start -2, end 2 and part 0.25 give x -1. Fractions above 1 place it
    /// beyond the end.
    /// </summary>
    public void SetPositionOnTimingLine(float part)
    {
        iconPos.x = timingLineStartPos + part * (timingLineEndPos - timingLineStartPos);
        transform.localPosition = iconPos;
    }

    /// <summary>
    /// Time to local x using the current GetMaxZeit rather than oldMaxZeit. Example: max 10, start
    /// -2, end 2 and timing 5 give x 0.
    /// </summary>
    float getPositionOnTimingLineFor(float timing)
    {
        return timingLineStartPos + timing / spielfeldScript.GetMaxZeit() * (timingLineEndPos - timingLineStartPos);
    }

    /// <summary>
    /// Inverse of getPositionOnTimingLineFor. Example: max 10, start -2, end 2 and x -1 give 10 / 4
    /// × 1 = 2.5. Because max is read on every call, a fixed x maps to a later time as max grows.
    /// </summary>
    float getTimeForASpecificPositionOnTheTimingLine(float par)
    {
        return spielfeldScript.GetMaxZeit() / (timingLineEndPos - timingLineStartPos) * (par - timingLineStartPos);
    }

    /// <summary>
    /// Two decimals, e.g. 2.5 becomes "2.50"; the decimal separator follows the current culture.
    /// </summary>
    void displayEventTime(float par)
    {
        transform.Find("Icon/Time").GetComponent<TextMesh>().text = par.ToString("0.00");
    }


    public OnIceEventType GetOnIceEventType()
    {
        return type;
    }

    /// <summary>
    /// Sets the icon sprite and the short type label in Details/Type. SKATE has no sprite and only
    /// prints a message, and unlisted types only log.
    /// </summary>
    public void SetIcon(OnIceEventType parType)
    {
        switch (parType)
        {
            case OnIceEventType.START:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = StartIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "START"; break;
            case OnIceEventType.SKATE:
                print("Achtung dieser Event hat kein Icon!!!"); break;
            case OnIceEventType.DREHEN:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = TurnIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "TURN"; break;
            case OnIceEventType.DREHEN_LINKS:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = TurnLeftIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "TURN"; break;
            case OnIceEventType.DREHEN_RECHTS:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = TurnRightIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "TURN"; break;
            case OnIceEventType.TIMING_PUNKT:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = TimingIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "TIME"; break;
            case OnIceEventType.SCHUSS_GEZOGEN:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = SchussGezogenIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "SHOT"; break;
            case OnIceEventType.SCHUSS_SNAP:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = SchussGezogenIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "SHOT"; break;
            case OnIceEventType.SCHUSS_SLAP:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = SchussGezogenIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "SHOT"; break;
            case OnIceEventType.SCHUSS_BACKHAND:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = SchussGezogenIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "SHOT"; break;
            case OnIceEventType.PUCK_AUFNAHME:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = PuckAufnahmeIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "TAKE"; break;
            case OnIceEventType.PUCK_DUMP_IN:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = DumpInIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "DUMP"; break;
            case OnIceEventType.PASS:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = PassIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "PASS"; break;
            case OnIceEventType.ENDE:
                transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = EndeIcon;
                transform.Find("Details/Type").GetComponent<TextMesh>().text = "END"; break;
            default:
                Debug.Log("Dies darf nicht vorkommen, denn ansonsten wurde der Falsche konstruktor verwendet!!"); break;
        }
    }

    /// <summary>
    /// Each speed label sits at the midpoint between two neighbouring icons, e.g. icons at x 1 and
    /// 3 put it at x 2. Its text is the animation's speed for that segment at the dragged time,
    /// rounded to whole km/h. The index conditions match SpeedIconsVisible, so a label is only
    /// updated when it was created.
    /// </summary>
    public void SpeedIconPosAndTextAktualisieren()
    {
        if (index != 0)
        {
            speedIcon1.transform.localPosition = timinglineScirpt.GetEventIconPos(index - 1) + (transform.localPosition - timinglineScirpt.GetEventIconPos(index - 1)) / 2;
            SpielerWegpunkt tmpWegpunkt = refAnimation.GetVorherigenSpielerWegpunktMitEvent(refWegpunkt.Index);
            // The previous segment runs from the previous event waypoint's stored time to this
            // icon's current dragged time, so the label changes live while dragging.
            float speed = refAnimation.GetSpeedAufPfadZwischen2WegpunktenBeiGegebenerZeit(tmpWegpunkt.Index, refWegpunkt.Index, tmpWegpunkt.Timing, getTimeForASpecificPositionOnTheTimingLine(iconPos.x));
            speedIcon1.transform.Find("Text").GetComponent<TextMesh>().text = Mathf.RoundToInt(speed).ToString() + " km/h";
        }

        if (index != (timinglineScirpt.AnzahlEventIcons() - 1))
        {
            speedIcon2.transform.localPosition = transform.localPosition + (timinglineScirpt.GetEventIconPos(index + 1) - transform.localPosition) / 2;
            SpielerWegpunkt tmpWegpunkt = refAnimation.GetNaechstenSpielerWegpunktMitEvent(refWegpunkt.Index);
            float speed = refAnimation.GetSpeedAufPfadZwischen2WegpunktenBeiGegebenerZeit(refWegpunkt.Index, tmpWegpunkt.Index, getTimeForASpecificPositionOnTheTimingLine(iconPos.x), tmpWegpunkt.Timing);
            speedIcon2.transform.Find("Text").GetComponent<TextMesh>().text = Mathf.RoundToInt(speed).ToString() + " km/h";
        }
    }

    /// <summary>
    /// Clones or destroys the speed labels under the same parent as the icons. The first icon has
    /// no left label and the last icon has no right label.
    /// </summary>
    public void SpeedIconsVisible(bool par)
    {
        if (par)
        {
            if (index != 0)
            {
                speedIcon1 = Instantiate(SpeedIcon);
                speedIcon1.transform.parent = transform.parent;
            }

            if (index != (timinglineScirpt.AnzahlEventIcons() - 1))
            {
                speedIcon2 = Instantiate(SpeedIcon);
                speedIcon2.transform.parent = transform.parent;
            }
        }
        else
        {
            if (index != 0)
                Destroy(speedIcon1);

            if (index != (timinglineScirpt.AnzahlEventIcons() - 1))
                Destroy(speedIcon2);
        }
    }

    /// <summary>
    /// Read-only accessors so the timing line and other code can inspect the icon; GetIndex widens
    /// the stored short to int.
    /// </summary>
    public TimingLine GetTimingLine()
    {
        return timinglineScirpt;
    }

    public int GetIndex()
    {
        return index;
    }

    public SpielerAnimation GetRefAnimation()
    {
        return refAnimation;
    }

    public IconState GetIconState()
    {
        return iconState;
    }

    public DrawingType GetDrawingType()
    {
        return drawingType;
    }
}
