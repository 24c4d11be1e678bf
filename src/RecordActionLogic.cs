using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State machine of the recording mode (RECORD_ACTION, and VIDEO_TIMINGS for drawings only). A
/// tap on a player selects it and shows its events on the timing bar; dragging the selected player
/// records a skating path; the RecordActionGUI buttons add the puck actions. A tap on a drawing
/// shows its start and end on the timing bar. Every recorded step goes into the undo history.
/// </summary>
public class RecordActionLogic : Singleton<RecordActionLogic>
{
    /// <summary>
    /// While dragging, a waypoint is added every this many metres.
    /// </summary>
    private const float WEGPUNKT_ABSTAND = 0.5f;

    private bool on;
    private bool nurZeichnungen;
    private RecordActionState raStatus;
    private RecordActionState vorUnterbrechung;
    private Spieler selectedSpielerScript;
    private bool gezogen;
    private readonly List<Vector3> dumpStellen = new List<Vector3>();

    private SpielfeldLogik spielfeldScript;
    private InputHandler inputScript;
    private ScreenTouchObjectHit tacticViewScreenTouchScript;
    private TimingLine timingLine;

    private void Awake()
    {
        spielfeldScript = Singleton<SpielfeldLogik>.Instance;
        inputScript = Singleton<InputHandler>.Instance;
        tacticViewScreenTouchScript = new ScreenTouchObjectHit("TaktikCam");
    }

    /// <summary>
    /// Entering the mode starts with nothing selected; leaving it deselects and empties the bar.
    /// </summary>
    public void SetOn(bool par)
    {
        if (par)
        {
            nurZeichnungen = Singleton<CreatorGUI>.Instance.GetCreatorState() == CreatorState.VIDEO_TIMINGS;
            string pfad = nurZeichnungen ? "VIDEO/VIDEO_TIMINGS/TIMINGBAR/TimingLine" : "DRILL/RECORD_ACTION/TIMINGBAR/TimingLine";
            timingLine = Singleton<CreatorGUI>.Instance.transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + pfad).GetComponent<TimingLine>();
            timingLine.InitializeTimeLineBounds();
            timingLine.transform.Find("TimePassedButton").GetComponent<TimingCheckLogic>().Init();
            timingLine.transform.Find("PreviewIcon").GetComponent<VorschauIcon>().Init();
            on = true;
            nichtsWaehlen();
        }
        else if (on)
        {
            nichtsWaehlen();
            on = false;
        }
    }

    public Spieler GetSelectedSpielerScript()
    {
        return selectedSpielerScript;
    }

    /// <summary>
    /// While an event icon is dragged on the timing bar the ice takes no input.
    /// </summary>
    public void SetEventManipulation(bool par)
    {
        unterbrechen(par, RecordActionState.EVENT_MANIPULATION);
    }

    public void SetInteractionFreeze(bool par)
    {
        unterbrechen(par, RecordActionState.INTERACTION_FREEZE);
    }

    private void unterbrechen(bool par, RecordActionState parStatus)
    {
        if (par)
        {
            vorUnterbrechung = raStatus;
            raStatus = parStatus;
        }
        else if (raStatus == parStatus)
        {
            raStatus = vorUnterbrechung;
        }
    }

    private bool gedrueckt()
    {
        return inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP;
    }

    private bool losgelassen()
    {
        return inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_FINISHED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP_RELEASED;
    }

    private bool gezogenWird()
    {
        return inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG || inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG || inputScript.GetCurrentTouchEvent() == TouchEvent.HOLD;
    }

    /// <summary>
    /// A press on the ice that no GUI button took, with the board object it hit (or null); false
    /// for none.
    /// </summary>
    private bool feldGetroffen(out Transform parTreffer)
    {
        parTreffer = null;
        if (!gedrueckt() || Singleton<GUI_TouchSender>.Instance.IsTouchReceiverActive() || !tacticViewScreenTouchScript.ZeigerImBild())
        {
            return false;
        }
        if (tacticViewScreenTouchScript.CheckIfRayHitSomething())
        {
            parTreffer = spielfeldScript.GetFeldObjekt(tacticViewScreenTouchScript.GetHitTransform());
        }
        return true;
    }

    /// <summary>
    /// Runs after the Update of the GUI buttons, so a press on a button is not taken for one on
    /// the ice.
    /// </summary>
    private void LateUpdate()
    {
        if (!on)
        {
            return;
        }
        Transform treffer;
        switch (raStatus)
        {
            case RecordActionState.NO_SELECTED:
            case RecordActionState.PLAYER_SELECTED:
            case RecordActionState.DRAWING_SELECTED:
                if (feldGetroffen(out treffer))
                {
                    Spieler spieler = treffer == null || nurZeichnungen ? null : treffer.GetComponent<Spieler>();
                    Zeichnung zeichnung = treffer == null ? null : treffer.GetComponent<Zeichnung>();
                    if (spieler != null && spieler == selectedSpielerScript)
                    {
                        gezogen = false;
                        raStatus = RecordActionState.BEING_DRAGGED;
                    }
                    else if (spieler != null)
                    {
                        spielerWaehlen(spieler);
                    }
                    else if (zeichnung != null)
                    {
                        zeichnungWaehlen(zeichnung);
                    }
                    else
                    {
                        nichtsWaehlen();
                    }
                }
                break;

            case RecordActionState.BEING_DRAGGED:
                if (gezogenWird())
                {
                    ziehen();
                }
                else if (losgelassen())
                {
                    if (gezogen)
                    {
                        selectedSpielerScript.GetSpielerAnimation().Action_SkatenBeenden();
                        nachAktion(RecordType.SKATE);
                    }
                    else
                    {
                        raStatus = RecordActionState.PLAYER_SELECTED;
                    }
                }
                break;

            case RecordActionState.SELECT_PASS_TO_OBJECT:
                if (feldGetroffen(out treffer) && treffer != null)
                {
                    Spieler empfaenger = treffer.GetComponent<Spieler>();
                    if (empfaenger != null && empfaenger != selectedSpielerScript && !empfaenger.GetHatPuck())
                    {
                        passen(empfaenger);
                    }
                }
                break;

            case RecordActionState.SELECT_SHOOT_AT_OBJECT:
                if (feldGetroffen(out treffer) && treffer != null)
                {
                    object datenmodell = spielfeldScript.GetDatenmodell(treffer);
                    if (datenmodell is Goal_DataModel || datenmodell is GoalTiny_DataModel)
                    {
                        selectedSpielerScript.SchussAufTor(treffer);
                        nachAktion(RecordType.SHOOT);
                    }
                }
                break;

            case RecordActionState.SELECT_DUMP_IN_POS:
                if (feldGetroffen(out treffer))
                {
                    dumpStellen.Add(tacticViewScreenTouchScript.GetPunktAufEis(spielfeldScript.transform) + spielfeldScript.transform.position);
                    Singleton<RecordActionGUI>.Instance.Enable_Buttons(false, false, SpeedSetting.FAST, false, false, false, false, false, false, false, true, true);
                }
                break;
        }
    }

    /// <summary>
    /// The selected player follows the pointer and leaves waypoints on its way.
    /// </summary>
    private void ziehen()
    {
        Vector3 punkt = tacticViewScreenTouchScript.GetPunktAufEis(spielfeldScript.transform);
        Vector3 lokal = new Vector3(punkt.x, selectedSpielerScript.transform.localPosition.y, punkt.z);
        selectedSpielerScript.transform.localPosition = lokal;
        selectedSpielerScript.BodyAnDragAnpassen();

        SpielerAnimation animation = selectedSpielerScript.GetSpielerAnimation();
        if ((lokal - animation.GetLetzterWegpunktDM().Position).magnitude >= WEGPUNKT_ABSTAND)
        {
            animation.Action_Skaten(lokal);
            gezogen = true;
        }
        selectedSpielerScript.FreePuckCheck();
    }

    private void spielerWaehlen(Spieler parSpieler)
    {
        abwaehlen();
        selectedSpielerScript = parSpieler;
        parSpieler.SetSelected(true);
        parSpieler.SetzeMarkerIconPosition(true);
        timingLine.SpielerLaden(parSpieler);
        parSpieler.FreePuckCheck();
        parSpieler.AktiviereGUInachSpielerActions();
        raStatus = RecordActionState.PLAYER_SELECTED;
    }

    private void zeichnungWaehlen(Zeichnung parZeichnung)
    {
        abwaehlen();
        timingLine.DrawingLaden(parZeichnung.GetElement(), parZeichnung.GetDrawingType());
        if (!nurZeichnungen)
        {
            Singleton<RecordActionGUI>.Instance.Enable_Buttons(false, true, SpeedSetting.FAST, false, false, false, false, false, false, spielfeldScript.GetAufnahmen().HatAufnahmen(), false, false);
        }
        raStatus = RecordActionState.DRAWING_SELECTED;
    }

    private void nichtsWaehlen()
    {
        abwaehlen();
        if (!nurZeichnungen)
        {
            // The drawings of a video have no recording buttons.
            Singleton<RecordActionGUI>.Instance.Enable_Buttons_ByAvailableActions(false, false, true, SpeedSetting.MEDIUM, false);
        }
        raStatus = RecordActionState.NO_SELECTED;
    }

    private void abwaehlen()
    {
        if (selectedSpielerScript != null)
        {
            selectedSpielerScript.SetSelected(false);
            selectedSpielerScript = null;
        }
        timingLine.Leeren();
    }

    /// <summary>
    /// After a recorded step: the drill length may have changed, the bar shows the new events
    /// and the buttons what the player can do now.
    /// </summary>
    private void nachAktion(RecordType parTyp)
    {
        spielfeldScript.ReCalculateMaxZeitAllerSpielerPucksUndDrawings();
        spielfeldScript.GetAufnahmen().MakeNewRecord(new Record(parTyp, selectedSpielerScript.GetSpielerID(), spielfeldScript.GetSpielfeldDM()));
        spielerWaehlen(selectedSpielerScript);
    }

    private void passen(Spieler parEmpfaenger)
    {
        short puckID = selectedSpielerScript.GetPuckAmStockID();
        selectedSpielerScript.PassDenPuckAn(parEmpfaenger, puckID);
        SpielerWegpunkt abgabe = selectedSpielerScript.GetSpielerAnimation().GetLetzterWegpunktDM();
        float ankunft = SpielerAnimation.GetPassAnkunft(abgabe, parEmpfaenger.GetSpielerDM().GetLetzterWegpunkt().Position);
        parEmpfaenger.PassAnnehmen(puckID, abgabe, ankunft);
        nachAktion(RecordType.PASS);
    }

    public void Drehen()
    {
        selectedSpielerScript.SpielerDrehen();
        selectedSpielerScript.AktiviereGUInachSpielerActions();
    }

    public void PuckAufnehmen()
    {
        selectedSpielerScript.PuckAufnehmen();
        nachAktion(RecordType.TAKE_PUCK);
    }

    public void Timing()
    {
        selectedSpielerScript.SpielerTiming();
        nachAktion(RecordType.TIME);
    }

    /// <summary>
    /// The default speed of the selected player goes to the next setting, after FAST back to SLOW.
    /// </summary>
    public void GeschwindigkeitWechseln()
    {
        Spieler_DataModel spielerDM = selectedSpielerScript.GetSpielerDM();
        spielerDM.DefaultSpeedSetting = (SpeedSetting)(((int)spielerDM.DefaultSpeedSetting + 1) % 3);
        selectedSpielerScript.AktiviereGUInachSpielerActions();
    }

    public void PassZielWaehlen()
    {
        auswahlStarten(RecordActionState.SELECT_PASS_TO_OBJECT);
    }

    public void SchussZielWaehlen()
    {
        auswahlStarten(RecordActionState.SELECT_SHOOT_AT_OBJECT);
    }

    public void DumpInStellenWaehlen()
    {
        dumpStellen.Clear();
        auswahlStarten(RecordActionState.SELECT_DUMP_IN_POS);
    }

    private void auswahlStarten(RecordActionState parStatus)
    {
        raStatus = parStatus;
        Singleton<RecordActionGUI>.Instance.Enable_Buttons(false, false, SpeedSetting.FAST, false, false, false, false, false, false, false, true, false);
    }

    /// <summary>
    /// Ends a choice of a pass receiver, shot target or dump-in spots without an action.
    /// </summary>
    public void AuswahlAbbrechen()
    {
        if (raStatus == RecordActionState.SELECT_PASS_TO_OBJECT || raStatus == RecordActionState.SELECT_SHOOT_AT_OBJECT || raStatus == RecordActionState.SELECT_DUMP_IN_POS)
        {
            raStatus = RecordActionState.PLAYER_SELECTED;
            selectedSpielerScript.AktiviereGUInachSpielerActions();
        }
    }

    /// <summary>
    /// Confirms the dump-in spots chosen so far.
    /// </summary>
    public void AuswahlBestaetigen()
    {
        if (raStatus == RecordActionState.SELECT_DUMP_IN_POS && dumpStellen.Count > 0)
        {
            selectedSpielerScript.DumpIn(new List<Vector3>(dumpStellen));
            nachAktion(RecordType.DUMP);
        }
    }

    /// <summary>
    /// Undoes the last recorded step and selects the same player again on the reloaded board.
    /// </summary>
    public void Rueckgaengig()
    {
        short spielerID = selectedSpielerScript == null ? (short)-1 : selectedSpielerScript.GetSpielerID();
        abwaehlen();
        spielfeldScript.LetzteAufnahmeRueckgaengig();
        Spieler spieler = spielfeldScript.GetSpieler(spielerID);
        if (spieler != null)
        {
            spielerWaehlen(spieler);
        }
        else
        {
            nichtsWaehlen();
        }
    }

    /// <summary>
    /// Removes the selected player's last event with the path leading to it. A pass to or from
    /// another player cannot be removed this way, as that player's path depends on it.
    /// </summary>
    public void LetztenWegEntfernen()
    {
        Spieler_DataModel spielerDM = selectedSpielerScript.GetSpielerDM();
        short bleibt = selectedSpielerScript.GetSpielerAnimation().GetVorherigenSpielerWegpunktMitEvent(spielerDM.GetLetzterWegpunkt().Index).Index;

        List<PuckAnimation> entfallen = new List<PuckAnimation>();
        foreach (Puck_DataModel puck in spielfeldScript.GetSpielfeldDM().PuckListe)
        {
            foreach (PuckAnimation animation in puck.PuckAnimationen)
            {
                if (animation.Wegpunkte.Exists(w => w.BeteiligterSpielerID == spielerDM.SpielerID && w.SpielerWegpunktIndex > bleibt))
                {
                    if (animation.Wegpunkte.Exists(w => w.BeteiligterSpielerID != -1 && w.BeteiligterSpielerID != spielerDM.SpielerID))
                    {
                        print("A pass between players cannot be removed.");
                        return;
                    }
                    entfallen.Add(animation);
                }
            }
        }
        foreach (Puck_DataModel puck in spielfeldScript.GetSpielfeldDM().PuckListe)
        {
            puck.PuckAnimationen.RemoveAll(a => entfallen.Contains(a));
        }
        spielerDM.SpielerWegpunkte.RemoveRange(bleibt + 1, spielerDM.SpielerWegpunkte.Count - bleibt - 1);

        // The board is built again from the changed model, so paths, pucks and lines match it.
        short spielerID = spielerDM.SpielerID;
        abwaehlen();
        Singleton<CreatorControl>.Instance.LoadRecord(spielfeldScript.GetSpielfeldDM());
        selectedSpielerScript = spielfeldScript.GetSpieler(spielerID);
        nachAktion(RecordType.REMOVE_LAST_PATH);
    }
}
