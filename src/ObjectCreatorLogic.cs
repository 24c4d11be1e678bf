/*
 * Each LateUpdate reads the current mode in ocStatus and passes a press, drag or release on the
 * ice to the handler for that mode. The public OC_*_Select methods change the mode or act on the
 * selection at once. The selection is held in ausgewaehlt. Most methods reach its data model
 * through spielfeldScript.GetDatenmodell and branch on the model's type. Each finished change
 * updates the board model first, then the shown object, and ends in aufnehmen. Which record type
 * aufnehmen gets is looked up in recordTypen by the kind of change.
 */
using System;
using UnityEngine;

/// <summary>
/// State machine of the object creator (OBJECT_CREATOR, and VIDEO_OBJECTS for drawings only). A
/// create button arms a kind of object that the next tap on the ice places; drawings are dragged
/// out. A tap selects an object, which can then be moved, turned, changed or deleted; a selected
/// drawing is reshaped by its handles. The buttons' GUI_TouchReceivers call the OC_*_Select
/// methods; buttons for a value carry it at the end of their name (e.g. "OC_BLOCK_3"). Every change
/// goes into the undo history.
/// </summary>
public class ObjectCreatorLogic : Singleton<ObjectCreatorLogic>
{
    /// <summary>
    /// A drawing dragged out shorter than this is dropped.
    /// </summary>
    private const float MIN_ZEICHNUNG = 0.3f;
    /// <summary>
    /// Degrees that one press of the rotate button adds. Eight presses bring an object back to 0
    /// through the modulo 360.
    /// </summary>
    private const float DREH_SCHRITT = 45f;

    /// <summary>
    /// The text of a newly placed text drawing.
    /// </summary>
    public string NeuerText = "Text";

    /// <summary>
    /// While false, LateUpdate ignores all input on the ice.
    /// </summary>
    private bool on;
    /// <summary>
    /// Set only when the creator is switched on. While true, taps on non-drawings deselect and the
    /// object create buttons arm nothing.
    /// </summary>
    private bool nurZeichnungen;
    /// <summary>
    /// The mode that LateUpdate dispatches on. NONE means nothing is selected or armed.
    /// </summary>
    private ObjectCreatorState ocStatus = ObjectCreatorState.NONE;
    /// <summary>
    /// The mode saved when input is frozen, restored when it is unfrozen.
    /// </summary>
    private ObjectCreatorState vorUnterbrechung;
    /// <summary>
    /// The kind string matched in objektErzeugen. Any string not listed there falls to its default
    /// branch and creates a tiny goal.
    /// </summary>
    private string erzeugeArt;
    private SpielerPosition erzeugePosition;
    private DrawingType zeichnungsArt;
    /// <summary>
    /// The last chosen colour and size. They start at 1 and are used for every new drawing, even
    /// when chosen with no drawing selected.
    /// </summary>
    private short zeichnungsFarbe = 1;
    private short zeichnungsGroesse = 1;

    /// <summary>
    /// The selected board object, or null. While a shape is being dragged out, it holds that shape
    /// without the selection marks.
    /// </summary>
    private Transform ausgewaehlt;
    /// <summary>
    /// The number after "Handle" in the tapped part's name, for example "Handle2" gives 2.
    /// </summary>
    private int handleIndex;
    /// <summary>
    /// Where the drawing being dragged out began. Every drag frame shapes from here, and its length
    /// on release is measured from here.
    /// </summary>
    private Vector3 startPunkt;
    /// <summary>
    /// The previous pointer point on the ice. ziehen takes each frame's offset from it.
    /// </summary>
    private Vector3 letzterPunkt;
    /// <summary>
    /// Whether a drag changed anything since the tap. ziehenBeenden records only then, so a tap
    /// without a drag adds no undo step.
    /// </summary>
    private bool bewegt;

    private SpielfeldLogik spielfeldScript;
    private InputHandler inputScript;
    private ScreenTouchObjectHit tacticViewScreenTouchScript;

    private void Awake()
    {
        spielfeldScript = Singleton<SpielfeldLogik>.Instance;
        inputScript = Singleton<InputHandler>.Instance;
        tacticViewScreenTouchScript = new ScreenTouchObjectHit("TaktikCam");
    }

    /// <summary>
    /// The default skating speed of a role: forwards skate fast, defenders at medium speed,
    /// goalies and coaches slowly.
    /// </summary>
    public SpeedSetting GetSpeedSettingFromPlayerPos(SpielerPosition par)
    {
        switch (par)
        {
            case SpielerPosition.STURM:
                return SpeedSetting.FAST;
            case SpielerPosition.VERTEIDIGUNG:
                return SpeedSetting.MEDIUM;
            default:
                return SpeedSetting.SLOW;
        }
    }

    /// <summary>
    /// Both switching on and switching off deselect, which also resets the mode to NONE, so an
    /// armed create button is dropped. Switching off keeps the old drawings-only flag until the
    /// next switch on.
    /// </summary>
    public void SetOn(bool par)
    {
        if (par)
        {
            nurZeichnungen = Singleton<CreatorGUI>.Instance.GetCreatorState() == CreatorState.VIDEO_OBJECTS;
        }
        abwaehlen();
        on = par;
    }

    public void SetInteractionFreeze(bool par)
    {
        // Freezing keeps the mode in vorUnterbrechung. LateUpdate returns early in
        // INTERACTION_FREEZE, so nothing reacts to the ice meanwhile.
        if (par)
        {
            vorUnterbrechung = ocStatus;
            ocStatus = ObjectCreatorState.INTERACTION_FREEZE;
        }
        else if (ocStatus == ObjectCreatorState.INTERACTION_FREEZE)
        {
            // Restores the mode only if it is still the freeze. If something set another mode
            // meanwhile, that mode stays.
            ocStatus = vorUnterbrechung;
        }
    }

    /// <summary>
    /// A press counts only when it starts this frame, no GUI touch receiver is taking it, and the
    /// pointer lies inside the tactic view.
    /// </summary>
    private bool gedrueckt()
    {
        return (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP)
            && !Singleton<GUI_TouchSender>.Instance.IsTouchReceiverActive() && tacticViewScreenTouchScript.ZeigerImBild();
    }

    /// <summary>
    /// A release is not checked against the GUI or the view, so letting go anywhere ends a drag.
    /// </summary>
    private bool losgelassen()
    {
        return inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_FINISHED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP_RELEASED;
    }

    private bool gezogenWird()
    {
        // A held touch counts as dragging, so a finger held still keeps the drag going instead of
        // ending it.
        return inputScript.GetCurrentMouseEvent() == MouseEvent.DRAG || inputScript.GetCurrentTouchEvent() == TouchEvent.DRAG || inputScript.GetCurrentTouchEvent() == TouchEvent.HOLD;
    }

    private Vector3 punkt()
    {
        return tacticViewScreenTouchScript.GetPunktAufEis(spielfeldScript.transform);
    }

    /// <summary>
    /// Runs after the Update of the GUI buttons, so a press on a button is not taken for one on
    /// the ice.
    /// </summary>
    private void LateUpdate()
    {
        if (!on || ocStatus == ObjectCreatorState.INTERACTION_FREEZE)
        {
            return;
        }
        // Create modes wait for a press. Started shapes follow the drag until release. Move modes
        // drag the selection. ROTATE_PLAYER waits only for the release, since the Rotator turns
        // the body meanwhile. The selected modes and NONE fall to default, where a press is a tap.
        // A drag is checked before a release, so a frame reporting both counts as a drag.
        switch (ocStatus)
        {
            case ObjectCreatorState.CREATE_PLAYER:
            case ObjectCreatorState.CREATE_PUCK:
            case ObjectCreatorState.CREATE_OTHER:
            case ObjectCreatorState.CREATE_GOAL:
                if (gedrueckt())
                {
                    objektErzeugen(punkt());
                }
                break;
            case ObjectCreatorState.CREATE_DRAWING:
                if (gedrueckt())
                {
                    zeichnungBeginnen(punkt());
                }
                break;
            case ObjectCreatorState.LINE_STARTED:
            case ObjectCreatorState.SQUARE_STARTED:
            case ObjectCreatorState.CIRCLE_STARTED:
                if (gezogenWird())
                {
                    // Each frame redraws the shape from the fixed start point to the current one.
                    // It is not extended from the previous frame.
                    zeichnungFormen(startPunkt, punkt());
                }
                else if (losgelassen())
                {
                    zeichnungBeenden();
                }
                break;
            case ObjectCreatorState.SET_NEW_STARTPOS:
            case ObjectCreatorState.SET_NEW_ANCHORPOS:
            case ObjectCreatorState.ROTATE_TEXT:
                if (gezogenWird())
                {
                    ziehen(punkt());
                }
                else if (losgelassen())
                {
                    ziehenBeenden();
                }
                break;
            case ObjectCreatorState.ROTATE_PLAYER:
                if (losgelassen())
                {
                    spielerDrehenBeenden();
                }
                break;
            default:
                if (gedrueckt())
                {
                    antippen();
                }
                break;
        }
    }

    /// <summary>
    /// A tap on the selected object's delete sign deletes it, on its hook or handle starts turning
    /// or reshaping it, on another object selects that one and may start moving it. A tap on the
    /// empty ice deselects.
    /// </summary>
    private void antippen()
    {
        // teil is the hit part, which may be a child such as "Delete", "Hook" or a handle. objekt
        // is the board object that part belongs to, or null.
        Transform teil = tacticViewScreenTouchScript.CheckIfRayHitSomething() ? tacticViewScreenTouchScript.GetHitTransform() : null;
        Transform objekt = teil == null ? null : spielfeldScript.GetFeldObjekt(teil);
        // A tap on nothing, on something that is not a board object, or on a non-drawing in
        // drawings-only mode clears the selection.
        if (objekt == null || (nurZeichnungen && objekt.GetComponent<Zeichnung>() == null))
        {
            abwaehlen();
            return;
        }
        // Delete and Hook act only on the object already selected. On another object the same tap
        // just selects it.
        if (objekt == ausgewaehlt && teil.name == "Delete")
        {
            OC_Delete_Select();
            return;
        }
        if (objekt == ausgewaehlt && teil.name == "Hook")
        {
            // The Hook path takes the selection to be a player. Its turn is finished by
            // spielerDrehenBeenden on release.
            ocStatus = ObjectCreatorState.ROTATE_PLAYER;
            ausgewaehlt.GetComponent<Spieler>().StartRotator(true);
            return;
        }
        if (objekt != ausgewaehlt)
        {
            auswaehlen(objekt);
        }
        // The drag is measured from the tap point, and bewegt is reset so a tap alone records
        // nothing.
        letzterPunkt = punkt();
        bewegt = false;
        if (teil.name.StartsWith("Handle"))
        {
            // The handle's index is read from its name, for example "Handle3" gives 3. On a text,
            // handle 1 turns it. Any other text handle sets SET_NEW_ANCHORPOS, which ziehen treats
            // as a plain move for texts.
            handleIndex = int.Parse(teil.name.Substring("Handle".Length));
            bool drehen = objekt.GetComponent<DrawText>() != null && handleIndex == 1;
            ocStatus = drehen ? ObjectCreatorState.ROTATE_TEXT : ObjectCreatorState.SET_NEW_ANCHORPOS;
        }
        else
        {
            ocStatus = ObjectCreatorState.SET_NEW_STARTPOS;
        }
    }

    private void auswaehlen(Transform parObjekt)
    {
        // Deselecting first clears the marks or handles of the previous object, so only one object
        // shows as selected.
        abwaehlen();
        ausgewaehlt = parObjekt;
        ocStatus = ausgewaehltStatus();
        if (parObjekt.GetComponent<Spieler>() != null)
        {
            parObjekt.GetComponent<Spieler>().MarkPlayer(true, true, true);
        }
        if (parObjekt.GetComponent<Zeichnung>() != null)
        {
            parObjekt.GetComponent<Zeichnung>().HandlesZeigen(true);
        }
    }

    private void abwaehlen()
    {
        if (ausgewaehlt != null)
        {
            if (ausgewaehlt.GetComponent<Spieler>() != null)
            {
                ausgewaehlt.GetComponent<Spieler>().MarkPlayer(false, true, false);
            }
            if (ausgewaehlt.GetComponent<Zeichnung>() != null)
            {
                ausgewaehlt.GetComponent<Zeichnung>().HandlesZeigen(false);
            }
        }
        ausgewaehlt = null;
        ocStatus = ObjectCreatorState.NONE;
    }

    /// <summary>
    /// Maps the model's type to its selected mode. Cones, tires, tire carts, sticks and rink
    /// dividers all become OTHER_SELECTED.
    /// </summary>
    private ObjectCreatorState ausgewaehltStatus()
    {
        object datenmodell = spielfeldScript.GetDatenmodell(ausgewaehlt);
        switch (datenmodell)
        {
            case Spieler_DataModel _:
                return ObjectCreatorState.PLAYER_SELECTED;
            case Puck_DataModel _:
                return ObjectCreatorState.PUCK_SELECTED;
            case Goal_DataModel _:
                return ObjectCreatorState.GOAL_SELECTED;
            case GoalTiny_DataModel _:
                return ObjectCreatorState.GOAL_TINY_SELECTED;
            case StraightLine_DataModel _:
                return ObjectCreatorState.LINE_SELECTED;
            case Square_DataModel _:
                return ObjectCreatorState.SQUARE_SELECTED;
            case Circle_DataModel _:
                return ObjectCreatorState.CIRCLE_SELECTED;
            case DrawText_DataModel _:
                return ObjectCreatorState.TEXT_SELECTED;
            default:
                return ObjectCreatorState.OTHER_SELECTED;
        }
    }

    private void aufnehmen(RecordType parTyp, object parDatenmodell)
    {
        // The board's times are recalculated before the record is made, so the record built from
        // the field model follows that update.
        spielfeldScript.ReCalculateMaxZeitAllerSpielerPucksUndDrawings();
        spielfeldScript.GetAufnahmen().MakeNewRecord(new Record(parTyp, objektID(parDatenmodell), spielfeldScript.GetSpielfeldDM()));
    }

    /// <summary>
    /// Gives the object's id within its kind, or -1 for an unknown model. The DrawElement case
    /// covers the four drawing models, since they reach it through that type.
    /// </summary>
    private static short objektID(object par)
    {
        switch (par)
        {
            case Spieler_DataModel spieler:
                return spieler.SpielerID;
            case Puck_DataModel puck:
                return puck.PuckID;
            case Cone_DataModel cone:
                return cone.ConeID;
            case Tire_DataModel tire:
                return tire.TireID;
            case TireCart_DataModel tireCart:
                return tireCart.TireCartID;
            case Stick_DataModel stick:
                return stick.StickID;
            case RinkDiv_DataModel rinkDiv:
                return rinkDiv.RinkDivID;
            case Goal_DataModel goal:
                return goal.GoalID;
            case GoalTiny_DataModel goalTiny:
                return goalTiny.GoalTinyID;
            case DrawElement zeichnung:
                return zeichnung.DrawingID;
            default:
                return -1;
        }
    }

    /// <summary>
    /// The record types of an object's kind: created, moved, deleted and turned (created for the
    /// kinds that cannot turn).
    /// </summary>
    private static RecordType[] recordTypen(object par)
    {
        switch (par)
        {
            case Spieler_DataModel _:
                return new[] { RecordType.CREATE_PLAYER, RecordType.SET_NEW_POS_PLAYER, RecordType.DELETE_PLAYER, RecordType.ROTATE_PLAYER };
            case Puck_DataModel _:
                return new[] { RecordType.CREATE_PUCK, RecordType.SET_NEW_POS_PUCK, RecordType.DELETE_PUCK, RecordType.CREATE_PUCK };
            case Cone_DataModel _:
                return new[] { RecordType.CREATE_CONE, RecordType.SET_NEW_POS_CONE, RecordType.DELETE_CONE, RecordType.CREATE_CONE };
            case Tire_DataModel _:
                return new[] { RecordType.CREATE_TIRE, RecordType.SET_NEW_POS_TIRE, RecordType.DELETE_TIRE, RecordType.CREATE_TIRE };
            case TireCart_DataModel _:
                return new[] { RecordType.CREATE_TIRECART, RecordType.SET_NEW_POS_TIRECART, RecordType.DELETE_TIRECART, RecordType.CREATE_TIRECART };
            case Stick_DataModel _:
                return new[] { RecordType.CREATE_STICK, RecordType.SET_NEW_POS_STICK, RecordType.DELETE_STICK, RecordType.ROTATE_STICK };
            case RinkDiv_DataModel _:
                return new[] { RecordType.CREATE_RINKDIV, RecordType.SET_NEW_POS_RINKDIV, RecordType.DELETE_RINKDIV, RecordType.ROTATE_RINKDIV };
            case Goal_DataModel _:
                return new[] { RecordType.CREATE_GOAL, RecordType.SET_NEW_POS_GOAL, RecordType.DELETE_GOAL, RecordType.ROTATE_GOAL };
            case GoalTiny_DataModel _:
                return new[] { RecordType.CREATE_GOAL_TINY, RecordType.SET_NEW_POS_GOAL_TINY, RecordType.DELETE_GOAL_TINY, RecordType.ROTATE_GOAL_TINY };
            case StraightLine_DataModel _:
                return new[] { RecordType.CREATE_DRAWING_LINE, RecordType.SET_NEW_POS_LINE, RecordType.DELETE_DRAWING_LINE, RecordType.EDIT_DRAWING_LINE };
            case Square_DataModel _:
                return new[] { RecordType.CREATE_DRAWING_SQUARE, RecordType.SET_NEW_POS_SQUARE, RecordType.DELETE_DRAWING_SQUARE, RecordType.EDIT_DRAWING_SQUARE };
            case Circle_DataModel _:
                return new[] { RecordType.CREATE_DRAWING_CIRCLE, RecordType.SET_NEW_POS_CIRCLE, RecordType.DELETE_DRAWING_CIRCLE, RecordType.EDIT_DRAWING_CIRCLE };
            default:
                // Text and any model not listed above get the text record types.
                return new[] { RecordType.CREATE_DRAWING_TEXT, RecordType.SET_NEW_POS_TEXT, RecordType.DELETE_DRAWING_TEXT, RecordType.ROTATE_DRAWING_TEXT };
        }
    }

    private static string endung(GUI_TouchReceiver parKnopf)
    {
        // The text after the last underscore: "OC_BLOCK_3" gives "3", and "OC_OBJECT_tiny goal"
        // gives "tiny goal". A name with no underscore gives the whole name, as LastIndexOf
        // returns -1.
        return parKnopf.name.Substring(parKnopf.name.LastIndexOf('_') + 1);
    }

    // Create buttons: the next tap on the ice places the object.

    public void OC_Player_Select(GUI_TouchReceiver parKnopf)
    {
        // Enum.Parse throws when the ending is not a SpielerPosition name.
        erzeugePosition = (SpielerPosition)Enum.Parse(typeof(SpielerPosition), endung(parKnopf));
        erzeugenScharf("player", ObjectCreatorState.CREATE_PLAYER);
    }

    /// <summary>
    /// The button name ends with the kind as Spielfeld_DataModel.AreThereTooManyObjectsOf names it,
    /// e.g. "OC_OBJECT_tiny goal".
    /// </summary>
    public void OC_Object_Select(GUI_TouchReceiver parKnopf)
    {
        string art = endung(parKnopf);
        // LateUpdate handles the four create modes alike, so the mode only records which group is
        // armed. The string in erzeugeArt decides what is placed.
        ObjectCreatorState status = art == "puck" ? ObjectCreatorState.CREATE_PUCK : art == "goal" || art == "tiny goal" ? ObjectCreatorState.CREATE_GOAL : ObjectCreatorState.CREATE_OTHER;
        erzeugenScharf(art, status);
    }

    private void erzeugenScharf(string parArt, ObjectCreatorState parStatus)
    {
        abwaehlen();
        // In drawings-only mode the deselect still happens, but nothing is armed and the mode
        // stays NONE.
        if (!nurZeichnungen)
        {
            erzeugeArt = parArt;
            ocStatus = parStatus;
        }
    }

    public void OC_Drawing_Select(GUI_TouchReceiver parKnopf)
    {
        abwaehlen();
        // Unlike the object buttons, drawings can be armed in drawings-only mode. The ending must
        // be a DrawingType name, or Enum.Parse throws.
        zeichnungsArt = (DrawingType)Enum.Parse(typeof(DrawingType), endung(parKnopf));
        ocStatus = ObjectCreatorState.CREATE_DRAWING;
    }

    /// <summary>
    /// Places the armed kind of object at the point, unless the board holds the most of it
    /// already. A new player looks left and carries its start icon.
    /// </summary>
    private void objektErzeugen(Vector3 parPunkt)
    {
        Spielfeld_DataModel dm = spielfeldScript.GetSpielfeldDM();
        // The limit is checked before any change. When it is reached, deselecting also disarms the
        // create button, so nothing is added or recorded.
        if (dm.AreThereTooManyObjectsOf(erzeugeArt))
        {
            print("Too many objects of this kind: " + erzeugeArt);
            abwaehlen();
            return;
        }
        object datenmodell;
        Transform objekt;
        switch (erzeugeArt)
        {
            case "player":
                Spieler_DataModel spieler = new Spieler_DataModel();
                spieler.SpielerID = dm.NaechsteSpielerID;
                spieler.SpielerPosition = erzeugePosition;
                spieler.DefaultSpeedSetting = GetSpeedSettingFromPlayerPos(erzeugePosition);
                SpielerEvent start = new SpielerEvent(OnIceEventType.START, -1, Spieler_DataModel.BLICK_LINKS);
                start.IconIndex = 0;
                // The first waypoint sits at the tap point. ziehen later moves this waypoint while
                // it is the player's only one.
                spieler.SpielerWegpunkte.Add(new SpielerWegpunkt(0, parPunkt, 0f, Spieler_DataModel.BLICK_LINKS, true, start));
                dm.AddNewPlayer(spieler);
                objekt = spielfeldScript.FeldspielerLaden(spieler, parPunkt, Spieler_DataModel.BLICK_LINKS);
                objekt.GetComponent<Spieler>().GetSpielerAnimation().SpielerWegpunktLaden(0, parPunkt, true, OnIceEventType.START, 0, -1, -1);
                objekt.Find("Container").GetComponent<IconScaler>().ScaleUpAtBeginning();
                datenmodell = spieler;
                break;
            case "puck":
                Puck_DataModel puck = new Puck_DataModel(dm.NaechstePuckID, parPunkt.x, parPunkt.z);
                dm.AddNewPuck(puck);
                objekt = spielfeldScript.PuckLaden(puck);
                datenmodell = puck;
                break;
            case "cone":
                Cone_DataModel cone = new Cone_DataModel(dm.NaechsteConeID, parPunkt.x, parPunkt.z);
                dm.AddNewCone(cone);
                objekt = spielfeldScript.ConeLaden(cone);
                datenmodell = cone;
                break;
            case "tire":
                Tire_DataModel tire = new Tire_DataModel(dm.NaechsteTireID, parPunkt.x, parPunkt.z);
                dm.AddNewTire(tire);
                objekt = spielfeldScript.TireLaden(tire);
                datenmodell = tire;
                break;
            case "cart tire":
                TireCart_DataModel tireCart = new TireCart_DataModel(dm.NaechsteTireCartID, parPunkt.x, parPunkt.z);
                dm.AddNewTireCart(tireCart);
                objekt = spielfeldScript.TireCartLaden(tireCart);
                datenmodell = tireCart;
                break;
            case "stick":
                Stick_DataModel stick = new Stick_DataModel(dm.NaechsteStickID, parPunkt.x, parPunkt.z, 0f);
                dm.AddNewStick(stick);
                objekt = spielfeldScript.StickLaden(stick);
                datenmodell = stick;
                break;
            case "rink divider":
                RinkDiv_DataModel rinkDiv = new RinkDiv_DataModel(dm.NaechsteRinkDivID, parPunkt.x, parPunkt.z, 0f);
                dm.AddNewRinkDiv(rinkDiv);
                objekt = spielfeldScript.RinkDivLaden(rinkDiv);
                datenmodell = rinkDiv;
                break;
            case "goal":
                Goal_DataModel goal = new Goal_DataModel(dm.NaechsteGoalID, parPunkt.x, parPunkt.z, 0f);
                dm.AddNewGoal(goal);
                objekt = spielfeldScript.GoalLaden(goal);
                datenmodell = goal;
                break;
            default:
                GoalTiny_DataModel goalTiny = new GoalTiny_DataModel(dm.NaechsteGoalTinyID, parPunkt.x, parPunkt.z, 0f);
                dm.AddNewGoalTiny(goalTiny);
                objekt = spielfeldScript.GoalTinyLaden(goalTiny);
                datenmodell = goalTiny;
                break;
        }
        // The new object is recorded as created, then selected. Selecting it sets its selected
        // mode, which disarms creation, so the next object needs the button again.
        aufnehmen(recordTypen(datenmodell)[0], datenmodell);
        auswaehlen(objekt);
    }

    /// <summary>
    /// Starts a drawing at the point in the colour and size chosen last. A text is placed at once;
    /// the shapes are dragged out from there.
    /// </summary>
    private void zeichnungBeginnen(Vector3 parPunkt)
    {
        Spielfeld_DataModel dm = spielfeldScript.GetSpielfeldDM();
        // FreeDraw is never started here. The limit check uses the kind's name in lower case, for
        // example Line gives "line".
        if (zeichnungsArt == DrawingType.FreeDraw || dm.AreThereTooManyObjectsOf(zeichnungsArt.ToString().ToLower()))
        {
            print("Too many drawings of this kind: " + zeichnungsArt);
            abwaehlen();
            return;
        }
        startPunkt = parPunkt;
        switch (zeichnungsArt)
        {
            case DrawingType.Line:
                StraightLine_DataModel linie = new StraightLine_DataModel();
                linie.DrawingID = dm.NaechsteLineID;
                dm.AddNewLinie(linie);
                // Shapes are not recorded yet. zeichnungBeenden records them, or drops them, on
                // release.
                zeichnungAnlegen(spielfeldScript.LinieLaden(linie), linie, ObjectCreatorState.LINE_STARTED);
                break;
            case DrawingType.Square:
                Square_DataModel square = new Square_DataModel();
                square.DrawingID = dm.NaechsteSquareID;
                dm.AddNewSquare(square);
                zeichnungAnlegen(spielfeldScript.SquareLaden(square), square, ObjectCreatorState.SQUARE_STARTED);
                break;
            case DrawingType.Circle:
                Circle_DataModel circle = new Circle_DataModel();
                circle.DrawingID = dm.NaechsteCircleID;
                dm.AddNewCircle(circle);
                zeichnungAnlegen(spielfeldScript.CircleLaden(circle), circle, ObjectCreatorState.CIRCLE_STARTED);
                break;
            case DrawingType.Text:
                DrawText_DataModel text = new DrawText_DataModel();
                text.DrawingID = dm.NaechsteTextID;
                text.Text = NeuerText;
                text.StartX = parPunkt.x;
                text.StartZ = parPunkt.z;
                dm.AddNewDrawText(text);
                zeichnungAnlegen(spielfeldScript.DrawTextLaden(text), text, ObjectCreatorState.TEXT_SELECTED);
                aufnehmen(RecordType.CREATE_DRAWING_TEXT, text);
                // zeichnungAnlegen set ausgewaehlt without selection marks. Selecting it again
                // shows the text's handles and sets its selected mode.
                auswaehlen(ausgewaehlt);
                break;
        }
    }

    private void zeichnungAnlegen(Transform parObjekt, DrawElement parElement, ObjectCreatorState parStatus)
    {
        parElement.Color = zeichnungsFarbe;
        parElement.Size = zeichnungsGroesse;
        // The field is set directly rather than through auswaehlen, so the shape shows no handles
        // while it is dragged out.
        ausgewaehlt = parObjekt;
        // The shape starts with zero size at the start point. This also sets letzterPunkt to the
        // start point.
        zeichnungFormen(startPunkt, startPunkt);
        ocStatus = parStatus;
    }

    /// <summary>
    /// A line runs from one point to the other; a square and a circle fill the box between them.
    /// </summary>
    private void zeichnungFormen(Vector3 parVon, Vector3 parBis)
    {
        // A text matches no case here. Only its drawing is refreshed, and the end point is stored.
        switch (spielfeldScript.GetDatenmodell(ausgewaehlt))
        {
            case StraightLine_DataModel linie:
                linie.StartX = parVon.x;
                linie.StartZ = parVon.z;
                linie.EndX = parBis.x;
                linie.EndZ = parBis.z;
                break;
            case Square_DataModel square:
                // The corners go round the box, so corners i and i + 2 are opposite. From (0, 0)
                // to (2, 1) this gives (0,0), (2,0), (2,1), (0,1). Vector2.y holds the z
                // coordinate.
                square.Corners = new[] { new Vector2(parVon.x, parVon.z), new Vector2(parBis.x, parVon.z), new Vector2(parBis.x, parBis.z), new Vector2(parVon.x, parBis.z) };
                break;
            case Circle_DataModel circle:
                float mitteX = (parVon.x + parBis.x) / 2f;
                float mitteZ = (parVon.z + parBis.z) / 2f;
                // The edge points are left-middle, top-middle (larger z), right-middle and
                // bottom-middle of the box. From (0, 0) to (4, 2) this gives (0,1), (2,2), (4,1),
                // (2,0).
                circle.Edges = new[] { new Vector2(Mathf.Min(parVon.x, parBis.x), mitteZ), new Vector2(mitteX, Mathf.Max(parVon.z, parBis.z)), new Vector2(Mathf.Max(parVon.x, parBis.x), mitteZ), new Vector2(mitteX, Mathf.Min(parVon.z, parBis.z)) };
                break;
        }
        ausgewaehlt.GetComponent<Zeichnung>().FormAktualisieren();
        // The length check in zeichnungBeenden reads this point.
        letzterPunkt = parBis;
    }

    private void zeichnungBeenden()
    {
        object datenmodell = spielfeldScript.GetDatenmodell(ausgewaehlt);
        // A shape shorter than 0.3 is removed from the model and the board without a record. For
        // example, a 0.2 drag leaves the mode at CREATE_DRAWING, so the next press starts a new
        // shape of the same kind.
        if ((letzterPunkt - startPunkt).magnitude < MIN_ZEICHNUNG)
        {
            zeichnungAusModellEntfernen(datenmodell);
            spielfeldScript.ObjektEntfernen(ausgewaehlt);
            ausgewaehlt = null;
            ocStatus = ObjectCreatorState.CREATE_DRAWING;
            return;
        }
        aufnehmen(recordTypen(datenmodell)[0], datenmodell);
        Transform zeichnung = ausgewaehlt;
        // Cleared first, so that the deselect inside auswaehlen does not act on the drawing it is
        // about to select.
        ausgewaehlt = null;
        auswaehlen(zeichnung);
    }

    private void zeichnungAusModellEntfernen(object parDatenmodell)
    {
        Spielfeld_DataModel dm = spielfeldScript.GetSpielfeldDM();
        switch (parDatenmodell)
        {
            case StraightLine_DataModel linie:
                dm.RemoveLinie(linie);
                break;
            case Square_DataModel square:
                dm.RemoveSquare(square);
                break;
            case Circle_DataModel circle:
                dm.RemoveCircle(circle);
                break;
            case DrawText_DataModel text:
                dm.RemoveDrawText(text);
                break;
        }
    }

    /// <summary>
    /// Moves the selected object, a handle of it or turns a text. A player with a path and a puck
    /// that moves in the play stay where they are, since the recorded play starts from there.
    /// </summary>
    private void ziehen(Vector3 parPunkt)
    {
        // The offset is taken from the previous frame. letzterPunkt is updated before any early
        // return, so blocked frames do not build up. For example, the pointer moving from (1,0,1)
        // to (1.5,0,1) gives an offset of (0.5,0,0).
        Vector3 verschiebung = parPunkt - letzterPunkt;
        letzterPunkt = parPunkt;
        object datenmodell = spielfeldScript.GetDatenmodell(ausgewaehlt);
        if (ocStatus == ObjectCreatorState.ROTATE_TEXT)
        {
            DrawText_DataModel text = (DrawText_DataModel)datenmodell;
            // The text's angle is what the helper gives for the vector from the text's start to
            // the pointer, less 90 degrees. It follows the pointer rather than adding offsets.
            text.Rotation = CalculationHelper.BerechneTranformRotation(parPunkt - new Vector3(text.StartX, 0f, text.StartZ)) - 90f;
            ausgewaehlt.GetComponent<Zeichnung>().FormAktualisieren();
            bewegt = true;
            return;
        }
        // Handles of lines, squares and circles reshape them. A text's other handles fall through
        // and move the text.
        if (ocStatus == ObjectCreatorState.SET_NEW_ANCHORPOS && !(datenmodell is DrawText_DataModel))
        {
            handleZiehen(datenmodell, parPunkt);
            bewegt = true;
            return;
        }
        switch (datenmodell)
        {
            case Spieler_DataModel spieler:
                // These returns come before bewegt is set, so a blocked drag of a player or puck
                // adds no record.
                if (spieler.SpielerWegpunkte.Count > 1)
                {
                    return;
                }
                // Only the first waypoint moves, and the object's transform is set from it.
                spieler.SpielerWegpunkte[0].Position = spieler.SpielerWegpunkte[0].Position + verschiebung;
                ausgewaehlt.localPosition = spieler.SpielerWegpunkte[0].Position;
                break;
            case Puck_DataModel puck:
                if (puck.PuckAnimationen.Count > 0)
                {
                    return;
                }
                puck.StartX += verschiebung.x;
                puck.StartZ += verschiebung.z;
                // The puck's start and its transform each take the offset separately.
                ausgewaehlt.localPosition = ausgewaehlt.localPosition + verschiebung;
                break;
            case DrawElement zeichnung:
                zeichnungVerschieben(zeichnung, verschiebung);
                break;
            default:
                // The transform moves first, and its new position is then written into the model.
                ausgewaehlt.localPosition = ausgewaehlt.localPosition + verschiebung;
                startSetzen(datenmodell, ausgewaehlt.localPosition);
                break;
        }
        bewegt = true;
    }

    /// <summary>
    /// Copies only x and z into the start of the model. Models not listed are left unchanged.
    /// </summary>
    private static void startSetzen(object parDatenmodell, Vector3 parPosition)
    {
        switch (parDatenmodell)
        {
            case Cone_DataModel cone:
                cone.StartX = parPosition.x;
                cone.StartZ = parPosition.z;
                break;
            case Tire_DataModel tire:
                tire.StartX = parPosition.x;
                tire.StartZ = parPosition.z;
                break;
            case TireCart_DataModel tireCart:
                tireCart.StartX = parPosition.x;
                tireCart.StartZ = parPosition.z;
                break;
            case Stick_DataModel stick:
                stick.StartX = parPosition.x;
                stick.StartZ = parPosition.z;
                break;
            case RinkDiv_DataModel rinkDiv:
                rinkDiv.StartX = parPosition.x;
                rinkDiv.StartZ = parPosition.z;
                break;
            case Goal_DataModel goal:
                goal.StartX = parPosition.x;
                goal.StartZ = parPosition.z;
                break;
            case GoalTiny_DataModel goalTiny:
                goalTiny.StartX = parPosition.x;
                goalTiny.StartZ = parPosition.z;
                break;
        }
    }

    private void zeichnungVerschieben(DrawElement parZeichnung, Vector3 parVerschiebung)
    {
        switch (parZeichnung)
        {
            case StraightLine_DataModel linie:
                linie.StartX += parVerschiebung.x;
                linie.StartZ += parVerschiebung.z;
                linie.EndX += parVerschiebung.x;
                linie.EndZ += parVerschiebung.z;
                break;
            case Square_DataModel square:
                for (int i = 0; i < 4; i++)
                {
                    // Array elements of a struct type are changed in place, so adding to
                    // Corners[i].x changes the stored corner. y holds the z coordinate.
                    square.Corners[i].x += parVerschiebung.x;
                    square.Corners[i].y += parVerschiebung.z;
                }
                break;
            case Circle_DataModel circle:
                for (int i = 0; i < 4; i++)
                {
                    circle.Edges[i].x += parVerschiebung.x;
                    circle.Edges[i].y += parVerschiebung.z;
                }
                break;
            case DrawText_DataModel text:
                text.StartX += parVerschiebung.x;
                text.StartZ += parVerschiebung.z;
                break;
        }
        ausgewaehlt.GetComponent<Zeichnung>().FormAktualisieren();
    }

    /// <summary>
    /// A line's handle moves its end; a square's corner stretches it against the opposite corner;
    /// a circle's edge point moves that side of its box.
    /// </summary>
    private void handleZiehen(object parDatenmodell, Vector3 parPunkt)
    {
        switch (parDatenmodell)
        {
            case StraightLine_DataModel linie:
                // Handle 0 moves the line's start. Any other index moves its end.
                if (handleIndex == 0)
                {
                    zeichnungFormen(parPunkt, new Vector3(linie.EndX, 0f, linie.EndZ));
                }
                else
                {
                    zeichnungFormen(new Vector3(linie.StartX, 0f, linie.StartZ), parPunkt);
                }
                break;
            case Square_DataModel square:
                // For the frame being handled, the corner opposite the handle, (handleIndex + 2) %
                // 4, is the fixed end. The box is rebuilt from it to the pointer, so the corners
                // are renumbered from that corner.
                Vector2 gegenueber = square.Corners[(handleIndex + 2) % 4];
                zeichnungFormen(new Vector3(gegenueber.x, 0f, gegenueber.y), parPunkt);
                break;
            case Circle_DataModel circle:
                // Each handle replaces one side of the box: 0 the left x, 1 the top z, 2 the right
                // x, 3 the bottom z. For edges (0,1), (2,2), (4,1), (2,0), dragging handle 2 to x
                // = 6 gives (0,1), (3,2), (6,1), (3,0).
                float links = handleIndex == 0 ? parPunkt.x : circle.Edges[0].x;
                float oben = handleIndex == 1 ? parPunkt.z : circle.Edges[1].y;
                float rechts = handleIndex == 2 ? parPunkt.x : circle.Edges[2].x;
                float unten = handleIndex == 3 ? parPunkt.z : circle.Edges[3].y;
                zeichnungFormen(new Vector3(links, 0f, unten), new Vector3(rechts, 0f, oben));
                break;
        }
    }

    private void ziehenBeenden()
    {
        object datenmodell = spielfeldScript.GetDatenmodell(ausgewaehlt);
        if (bewegt)
        {
            // A move is recorded by default. A text turn and a handle drag of a shape take their
            // own record types.
            RecordType typ = recordTypen(datenmodell)[1];
            if (ocStatus == ObjectCreatorState.ROTATE_TEXT)
            {
                typ = RecordType.ROTATE_DRAWING_TEXT;
            }
            else if (ocStatus == ObjectCreatorState.SET_NEW_ANCHORPOS && !(datenmodell is DrawText_DataModel))
            {
                typ = zeichnungBearbeitet((DrawElement)datenmodell);
            }
            aufnehmen(typ, datenmodell);
        }
        // Returns to the selected mode, so the next press is again a tap.
        ocStatus = ausgewaehltStatus();
    }

    /// <summary>
    /// The body turned by the Rotator becomes the player's start direction.
    /// </summary>
    private void spielerDrehenBeenden()
    {
        // Takes the selection to be a player whose Rotator was started from the Hook. The body's y
        // angle becomes both the body turn of the first waypoint and the look direction of its
        // start event.
        Spieler spieler = ausgewaehlt.GetComponent<Spieler>();
        spieler.StartRotator(false);
        SpielerWegpunkt start = spieler.GetSpielerDM().SpielerWegpunkte[0];
        start.KoerperRotation = ausgewaehlt.Find("Container/Body").localEulerAngles.y;
        start.SpielerEvent.BlickRotation = start.KoerperRotation;
        aufnehmen(RecordType.ROTATE_PLAYER, spieler.GetSpielerDM());
        ocStatus = ObjectCreatorState.PLAYER_SELECTED;
    }

    /// <summary>
    /// Turns the selected goal, stick, rink divider or text by a step.
    /// </summary>
    public void OC_Rotate_Select()
    {
        if (ausgewaehlt == null)
        {
            return;
        }
        object datenmodell = spielfeldScript.GetDatenmodell(ausgewaehlt);
        float rotation;
        switch (datenmodell)
        {
            case Goal_DataModel goal:
                // The new angle is stored and kept for the transform, wrapped past 360: 315 + 45
                // gives 0.
                rotation = goal.Rotation = (goal.Rotation + DREH_SCHRITT) % 360f;
                break;
            case GoalTiny_DataModel goalTiny:
                rotation = goalTiny.Rotation = (goalTiny.Rotation + DREH_SCHRITT) % 360f;
                break;
            case Stick_DataModel stick:
                rotation = stick.Rotation = (stick.Rotation + DREH_SCHRITT) % 360f;
                break;
            case RinkDiv_DataModel rinkDiv:
                rotation = rinkDiv.Rotation = (rinkDiv.Rotation + DREH_SCHRITT) % 360f;
                break;
            case DrawText_DataModel text:
                // A text turns through its drawing update rather than its transform, and is
                // recorded as a text turn.
                text.Rotation = (text.Rotation + DREH_SCHRITT) % 360f;
                ausgewaehlt.GetComponent<Zeichnung>().FormAktualisieren();
                aufnehmen(RecordType.ROTATE_DRAWING_TEXT, text);
                return;
            default:
                // Players, pucks, cones, tires, tire carts and shapes are not turned by this
                // button.
                return;
        }
        // The transform is given the absolute angle around y, not turned by a further step.
        ausgewaehlt.localEulerAngles = new Vector3(0f, rotation, 0f);
        aufnehmen(recordTypen(datenmodell)[3], datenmodell);
    }

    /// <summary>
    /// Deletes the selected object. A player whose passes link it to others and a puck that
    /// players take stay, as the play needs them. A player's own puck movements go with it.
    /// </summary>
    public void OC_Delete_Select()
    {
        if (ausgewaehlt == null)
        {
            return;
        }
        Spielfeld_DataModel dm = spielfeldScript.GetSpielfeldDM();
        object datenmodell = spielfeldScript.GetDatenmodell(ausgewaehlt);
        switch (datenmodell)
        {
            case Spieler_DataModel spieler:
                if (dm.HatSpielerEventsMitAnderenSpielern(spieler.SpielerID))
                {
                    // These early returns delete nothing, record nothing and keep the selection.
                    return;
                }
                foreach (Puck_DataModel puck in dm.PuckListe)
                {
                    // Any puck movement that has a waypoint with this player taking part is
                    // removed along with the player.
                    puck.PuckAnimationen.RemoveAll(a => a.Wegpunkte.Exists(w => w.BeteiligterSpielerID == spieler.SpielerID));
                }
                dm.RemovePlayer(spieler);
                break;
            case Puck_DataModel puck:
                if (dm.HatPuckEventsMitSpielern(puck.PuckID))
                {
                    return;
                }
                dm.RemovePuck(puck);
                break;
            case Cone_DataModel cone:
                dm.RemoveCone(cone);
                break;
            case Tire_DataModel tire:
                dm.RemoveTire(tire);
                break;
            case TireCart_DataModel tireCart:
                dm.RemoveTireCart(tireCart);
                break;
            case Stick_DataModel stick:
                dm.RemoveStick(stick);
                break;
            case RinkDiv_DataModel rinkDiv:
                dm.RemoveRinkDiv(rinkDiv);
                break;
            case Goal_DataModel goal:
                dm.RemoveGoal(goal);
                break;
            case GoalTiny_DataModel goalTiny:
                dm.RemoveGoalTiny(goalTiny);
                break;
            default:
                // Reached by drawings, which are removed by their own type.
                zeichnungAusModellEntfernen(datenmodell);
                break;
        }
        abwaehlen();
        // The board is built again from the model, so pucks and players show what remains.
        Singleton<CreatorControl>.Instance.LoadRecord(dm);
        // The record is made after the reload, with the deleted model's id and its delete type.
        aufnehmen(recordTypen(datenmodell)[2], datenmodell);
    }

    public void OC_Undo_Select()
    {
        // Deselects before undoing, so no selection or mode carries over into the restored board.
        abwaehlen();
        spielfeldScript.LetzteAufnahmeRueckgaengig();
    }

    /// <summary>
    /// Clears everything from the ice but the goals.
    /// </summary>
    public void OC_ClearField_Select()
    {
        abwaehlen();
        spielfeldScript.ClearField(false, false);
        // Recorded directly with id -1, without the time recalculation that aufnehmen does.
        spielfeldScript.GetAufnahmen().MakeNewRecord(new Record(RecordType.CLEAR_FIELD, -1, spielfeldScript.GetSpielfeldDM()));
    }

    /// <summary>
    /// Null when nothing is selected or the selection is not a player, so the player buttons below
    /// then do nothing.
    /// </summary>
    private Spieler ausgewaehlterSpieler()
    {
        return ausgewaehlt == null ? null : ausgewaehlt.GetComponent<Spieler>();
    }

    public void OC_Position_Select(GUI_TouchReceiver parKnopf)
    {
        Spieler spieler = ausgewaehlterSpieler();
        if (spieler != null)
        {
            spieler.SetSpielerPosition((SpielerPosition)Enum.Parse(typeof(SpielerPosition), endung(parKnopf)));
            // The current block and number are set again after the role changes.
            spieler.SetBlock(spieler.GetBlock());
            spieler.SetPlayerIconNummer(spieler.GetNummer());
            aufnehmen(RecordType.CHANGE_POSITION, spieler.GetSpielerDM());
        }
    }

    public void OC_Block_Select(GUI_TouchReceiver parKnopf)
    {
        Spieler spieler = ausgewaehlterSpieler();
        if (spieler != null)
        {
            spieler.SetBlock(short.Parse(endung(parKnopf)));
            // The block number is parsed from the button name's ending and recorded as a colour
            // change.
            aufnehmen(RecordType.CHANGE_COLOR, spieler.GetSpielerDM());
        }
    }

    /// <summary>
    /// The button name ends with the number, or with the negative PlayerNumberKennung code of a
    /// role label.
    /// </summary>
    public void OC_Number_Select(GUI_TouchReceiver parKnopf)
    {
        Spieler spieler = ausgewaehlterSpieler();
        if (spieler != null)
        {
            // short.Parse accepts a leading minus, so an ending such as "-3" is read as the code
            // -3.
            spieler.SetPlayerIconNummer(short.Parse(endung(parKnopf)));
            aufnehmen(RecordType.CHANGE_NUMBER, spieler.GetSpielerDM());
        }
    }

    public void OC_StickSide_Select()
    {
        Spieler spieler = ausgewaehlterSpieler();
        if (spieler != null)
        {
            // Flips the stick side and records the change.
            spieler.SetIstRechtshaender(!spieler.GetIstRechtshaendler());
            aufnehmen(RecordType.CHANGE_STICKSIDE, spieler.GetSpielerDM());
        }
    }

    private static RecordType zeichnungBearbeitet(DrawElement par)
    {
        switch (par)
        {
            case StraightLine_DataModel _:
                return RecordType.EDIT_DRAWING_LINE;
            case Square_DataModel _:
                return RecordType.EDIT_DRAWING_SQUARE;
            case Circle_DataModel _:
                return RecordType.EDIT_DRAWING_CIRCLE;
            default:
                // Text, and any other DrawElement, gets the text edit type.
                return RecordType.EDIT_DRAWING_TEXT;
        }
    }

    /// <summary>
    /// Changes the selected drawing and records it as an edit, or as a change of what the picture
    /// on exit shows. With none selected, colour and size are kept for the next drawing.
    /// </summary>
    private void zeichnungAendern(Action<DrawElement> parAenderung, bool parSichtbarkeit)
    {
        // Only a selected drawing is changed. With no selection, or a non-drawing selected,
        // nothing is changed or recorded.
        DrawElement zeichnung = ausgewaehlt == null ? null : spielfeldScript.GetDatenmodell(ausgewaehlt) as DrawElement;
        if (zeichnung != null)
        {
            parAenderung(zeichnung);
            ausgewaehlt.GetComponent<Zeichnung>().FormAktualisieren();
            aufnehmen(parSichtbarkeit ? RecordType.CHANGE_SHAPE_VISIBILITY : zeichnungBearbeitet(zeichnung), zeichnung);
        }
    }

    public void OC_Color_Select(GUI_TouchReceiver parKnopf)
    {
        // Stored before the change, so the colour also applies to the next new drawing.
        zeichnungsFarbe = short.Parse(endung(parKnopf));
        zeichnungAendern(z => z.Color = zeichnungsFarbe, false);
    }

    public void OC_Size_Select(GUI_TouchReceiver parKnopf)
    {
        // Stored before the change, so the size also applies to the next new drawing.
        zeichnungsGroesse = short.Parse(endung(parKnopf));
        zeichnungAendern(z => z.Size = zeichnungsGroesse, false);
    }

    public void OC_Fill_Select()
    {
        // Fill toggles on any kind of drawing.
        zeichnungAendern(z => z.Fill = !z.Fill, false);
    }

    public void OC_ArrowStart_Select()
    {
        // On a drawing that is not a line, the change does nothing, but an edit is still recorded.
        zeichnungAendern(z => { if (z is StraightLine_DataModel linie) { linie.StartArrow = !linie.StartArrow; } }, false);
    }

    public void OC_ArrowEnd_Select()
    {
        zeichnungAendern(z => { if (z is StraightLine_DataModel linie) { linie.EndArrow = !linie.EndArrow; } }, false);
    }

    public void OC_Bold_Select()
    {
        // Only texts change. Other drawings get an edit record with nothing changed.
        zeichnungAendern(z => { if (z is DrawText_DataModel text) { text.Bold = !text.Bold; } }, false);
    }

    /// <summary>
    /// Whether the drawing stays on the picture of the finished drill.
    /// </summary>
    public void OC_ShowOnExit_Select()
    {
        // Recorded as a visibility change rather than an edit, unlike the other drawing buttons.
        zeichnungAendern(z => z.ShowOnExit = !z.ShowOnExit, true);
    }
}
