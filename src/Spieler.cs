/*
 * Drives one player figure on the tactics field. Initialisieren binds it to a Spieler_DataModel
 * and caches child components found by hierarchy path; nearly every other method relies on those
 * cached references, so it has to run first. The position, block, number and handedness setters
 * write the new value into the data model and then update sprites, text, models and materials to
 * match. Puck possession is shared state in puckAmStockID and puckAmStock, set and cleared by
 * puckAnKelleKleben, which parents a puck under the stick position or back under the field.
 * Playback and scrubbing go through SpielerAnimation, while MarkPlayer and SetSelected toggle the
 * marker, hook and delete controls.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spieler : MonoBehaviour
{
    public GameObject nummerPrefab;

    /// <summary>
    /// Jersey colours for blocks 1 to 6, picked by SetBlock. The plain ones become the skater
    /// model's material colour, and the Goalie ones become the "_TintColor" of the goalie body and
    /// of its FixSphere.
    /// </summary>
    public Color Red;
    public Color Yellow;
    public Color Green;
    public Color Blue;
    public Color White;
    public Color Grey;
    public Color GoalieRed;
    public Color GoalieYellow;
    public Color GoalieGreen;
    public Color GoalieBlue;
    public Color GoalieWhite;
    public Color GoalieGrey;

    /// <summary>
    /// Block colours for the position sprite. SetBlock uses them, and GetBlockIconFarbe returns
    /// them for blocks 1 to 6.
    /// </summary>
    public Color IconRed;
    public Color IconYellow;
    public Color IconGreen;
    public Color IconBlue;
    public Color IconWhite;
    public Color IconGrey;

    /// <summary>
    /// Position sprites chosen by SetSpielerPosition; COACH reuses PlayerIconPosOff.
    /// </summary>
    public Sprite PlayerIconPosOff;
    public Sprite PlayerIconPosDef;
    public Sprite PlayerIconPosGoa;

    /// <summary>
    /// Main textures for the first material of the skater model, set by setGear: PlayerInline for
    /// INLINE and RINGETTE, PlayerDefault for EISHOCKEY.
    /// </summary>
    public Texture PlayerDefault;
    public Texture PlayerInline;

    /// <summary>
    /// Data model of this player. The setters write into it before they touch any visuals, so the
    /// stored values and the shown state change together.
    /// </summary>
    private Spieler_DataModel spielerDM;
    private SpielerAnimation spielerAnimation;
    /// <summary>
    /// ModellAnimation of the body model enabled by the latest activateModel call with true. It
    /// stays null until SetSpielerPosition has run for one of the four handled positions.
    /// </summary>
    private ModellAnimation activeModellAnimation;
    private RecordActionGUI raGUI;
    private SpielfeldLogik spielfeldScript;
    private BlickVerhalten blickVerhalten;
    private InputHandler inputScript;
    /// <summary>
    /// Reference point for BodyAnDragAnpassen. The body heading comes from the vector between this
    /// point and the current local position, and the point moves only once that vector is longer
    /// than 0.5.
    /// </summary>
    private Vector3 oldPosition;
    /// <summary>
    /// Selection flag handed to the action buttons by AktiviereGUInachSpielerActions.
    /// </summary>
    private bool selected;
    private Vector3 distanceMouseObjekt;

    private Transform bodyTr, timingSchatten;
    private Vector3 timingSchattenPos;

    /// <summary>
    /// True while the player holds no puck but FreePuckCheck has found a free puck in range.
    /// puckAnKelleKleben clears it on both attach and release.
    /// </summary>
    private bool amPuckAufnehmen;

    /// <summary>
    /// Id of the puck on the stick, or -1 when there is none; GetHatPuck reads only this value.
    /// </summary>
    private short puckAmStockID = -1;
    /// <summary>
    /// Transform of the held puck. FreePuckCheck also stores a nearby free puck here while
    /// puckAmStockID stays -1, so a non-null value alone does not mean the player holds a puck.
    /// PuckAufnehmen attaches whatever this field refers to.
    /// </summary>
    private Transform puckAmStock;
    /// <summary>
    /// Flipped by SpielerDrehen. When false, the body turns against the drag direction and the GUI
    /// receives the reversed state.
    /// </summary>
    private bool vorwaertsFahren = true;
    /// <summary>
    /// Starts true. SetNotationEin acts only when the requested value differs from this one.
    /// </summary>
    private bool notationenEin = true;
    /// <summary>
    /// Waypoint looked up by the latest DoEvent call.
    /// </summary>
    private SpielerWegpunkt tempSW;

    /// <summary>
    /// The lookups expect an object named "CREATOR" with an InputHandler, a SpielfeldLogik on the
    /// parent, and the listed child paths. The order of the setters matters: spielerAnimation is
    /// initialised before SetSpielerPosition asks it for a default speed. SetBlock and
    /// SetPlayerIconNummer come after SetSpielerPosition because both branch on whether the stored
    /// position is COACH.
    /// </summary>
    public void Initialisieren(Spieler_DataModel parSpielerDM)
    {
        spielerDM = parSpielerDM;

        inputScript = GameObject.Find("CREATOR").GetComponent<InputHandler>();
        raGUI = RecordActionGUI.Instance;
        spielfeldScript = transform.parent.GetComponent<SpielfeldLogik>();
        blickVerhalten = transform.Find("Container/Blick").GetComponent<BlickVerhalten>();

        bodyTr = transform.Find("Container/Body");
        timingSchatten = transform.Find("Container/TimingSchatten");

        spielerAnimation = transform.Find("Animation").GetComponent<SpielerAnimation>();
        // SpielerAnimation receives the field and this player here; the later position setup and
        // every time-based query depend on this call.
        spielerAnimation.Initialisieren(spielfeldScript, this);

        // Passes the stored handedness back through the setter so the stick icon and model
        // mirroring match the data model.
        SetIstRechtshaender(spielerDM.IstRechtsHaender);
        // In soccer mode the stick icon is hidden. No branch here turns it back on.
        if (CreatorControl.Instance.SportSelected == Sportmode.SOCCER)
            transform.Find("Container/Body/StockIcon").GetComponent<SpriteRenderer>().enabled = false;
        SetSpielerPosition(spielerDM.SpielerPosition);
        SetBlock(spielerDM.Block);
        SetPlayerIconNummer(spielerDM.Nummer);
        // The label orientation follows the camera's current view. The second argument is false,
        // so the animation's start icon is left as it is during setup.
        if (TaktikKamera.Instance.GetView() == ViewMode.TOP)
            SetOrientierungNachOben(true, false);
        else
            SetOrientierungNachOben(false, false);

        // Seeds the drag reference so the first drag measures its heading from the spawn position.
        oldPosition = transform.localPosition;
        // Starts deselected: the "Animation" renderer is hidden, the marker is reset, the hook and
        // delete controls are disabled, and the icon size returns to normal.
        SetSelected(false);
    }

    /// <summary>
    /// Selecting marks the player with ocMode false, so the hook and delete controls stay as they
    /// were. Deselecting goes through MarkPlayer(false), which disables them.
    /// </summary>
    public void SetSelected(bool par)
    {
        if (par)
        {
            selected = true;

            // immer neu werden deswegen die Abstände noch einmal berechnet in der Maus Klicken Methode
            MarkPlayer(true, false, false);          

            // The renderer on the "Animation" object itself is tied to selection. SetNotationEin
            // skips this renderer and toggles only the ones below it.
            transform.Find("Animation").GetComponent<Renderer>().enabled = true;           

        }
        else
        {
            selected = false;

            // immer neu werden deswegen die Abstände noch einmal berechnet in der Maus Klicken Methode
            MarkPlayer(false, false, false);                     

            transform.Find("Animation").GetComponent<Renderer>().enabled = false;
            // Deselection also asks the container's IconScaler to return to normal size, with
            // argument 5.
            transform.Find("Container").GetComponent<IconScaler>().ScaleToNormalSize(5);
        }

    }

    /// <summary>
    /// Called while the figure is dragged. The body turns only after the figure has moved more than
    /// 0.5 from oldPosition, so short steps add up before a heading is taken. Example: three drag
    /// steps of 0.2 in the same direction leave the body unchanged twice; on the third the offset
    /// is 0.6, the body turns along the summed vector, and the reference moves to the new spot.
    /// </summary>
    public void BodyAnDragAnpassen()
    {      
        if ((transform.localPosition - oldPosition).magnitude > 0.5f)
        {
            // When skating backwards the vector is reversed, so the body faces away from the
            // direction of travel.
            if (vorwaertsFahren)
                bodyTr.localEulerAngles = new Vector3(0, CalculationHelper.BerechneTranformRotation(transform.localPosition - oldPosition), 0);
            else
                bodyTr.localEulerAngles = new Vector3(0, CalculationHelper.BerechneTranformRotation(oldPosition - transform.localPosition), 0);

            // The reference moves only after a turn. Below the threshold the offset keeps growing
            // from the same point.
            oldPosition = transform.localPosition;
        }
    }

    /// <summary>
    /// Used after snapping to the last waypoint, so the next drag measures its heading from there.
    /// </summary>
    private void setOldPositionToLocalPosition( )
    {
        oldPosition = transform.localPosition;   
    }

    /// <summary>
    /// Does nothing while a puck is held. Both branches ask the field for a free puck near the
    /// world position. Taken together they leave puckAmStock as that puck or null, and
    /// amPuckAufnehmen true exactly when a puck was found.
    /// </summary>
    public void FreePuckCheck( )
    {
        if (!GetHatPuck())
        {
            if (!amPuckAufnehmen)
            {
                puckAmStock = spielfeldScript.CheckObFreierPuckInDerNaehe(transform.position);
                if (puckAmStock != null)
                    amPuckAufnehmen = true;
            }
            else
            {
                puckAmStock = spielfeldScript.CheckObFreierPuckInDerNaehe(transform.position);
                if (puckAmStock == null)
                    amPuckAufnehmen = false;
            }
        }
    }

    /// <summary>
    /// Sends the current selection, puck, direction, speed and pick-up state to the action buttons.
    /// PuckAufnehmen and SpielerTiming send the same data but pass true for selection.
    /// </summary>
    public void AktiviereGUInachSpielerActions( )
    {
        raGUI.Enable_Buttons_ByAvailableActions(selected, GetHatPuck(), vorwaertsFahren, spielerDM.DefaultSpeedSetting, amPuckAufnehmen);
       
    }

    /// <summary>
    /// Returns the first waypoint, in list order, whose event is drawn as an icon and whose
    /// position lies strictly within 1 unit of pos. The distance is measured in 3D, so height
    /// counts. Returns null for an empty list or when nothing is close enough.
    /// </summary>
    public SpielerWegpunkt IsAnyEventWegpunktNearTouch(Vector3 pos)
    {
        foreach (SpielerWegpunkt sw in spielerDM.SpielerWegpunkte)
        {
            if(sw.SpielerEvent.GetNotationIstIcon())
                if (Vector3.Magnitude(sw.Position - pos) < 1f)
                    return sw;
        }
        return null;
    }

    /// <summary>
    /// Relies on puckAmStock holding the candidate found by FreePuckCheck. The puck is attached
    /// first so that GetPuckAmStockID already returns its id for the animation. Attaching clears
    /// amPuckAufnehmen, so the buttons receive the new state.
    /// </summary>
    public void PuckAufnehmen()
    {
        puckAnKelleKleben(true, puckAmStock);
        spielerAnimation.Action_PuckAufnehmen(GetPuckAmStockID());
        raGUI.Enable_Buttons_ByAvailableActions(true, GetHatPuck(), vorwaertsFahren, spielerDM.DefaultSpeedSetting, amPuckAufnehmen);
    }

    /// <summary>
    /// Records a timing action on the path and then refreshes the buttons as if the player were
    /// selected.
    /// </summary>
    public void SpielerTiming()
    {
        spielerAnimation.Action_Timing();
        raGUI.Enable_Buttons_ByAvailableActions(true, GetHatPuck(), vorwaertsFahren, spielerDM.DefaultSpeedSetting, amPuckAufnehmen);
    }

    /// <summary>
    /// Flips the travel direction. Only the next drag rotation and the GUI state use the new value.
    /// </summary>
    public void SpielerDrehen()
    {
        if (vorwaertsFahren)
            vorwaertsFahren = false;
        else
            vorwaertsFahren = true;
    }

    /// <summary>
    /// A puckID that differs from the held puck only prints a message. The held puck is released
    /// onto the field either way, and the given puckID plus the receiver's id are recorded as the
    /// pass.
    /// </summary>
    public void PassDenPuckAn(Spieler parSpieler, short puckID)
    {
        if (puckID != puckAmStockID)
            print("Achtung hier ist was falsch");

        puckAnKelleKleben(false, puckAmStock);

        spielerAnimation.Action_PassDenPuck(puckID, parSpieler.GetSpielerID());       
    }

    /// <summary>
    /// Records the reception on the path first, then fetches the puck by id from the field and
    /// attaches it to this stick.
    /// </summary>
    public void PassAnnehmen(short parPuckID, SpielerWegpunkt parVonWegpunkt, float annahmeTiming)
    {
        spielerAnimation.Action_PassAnnehmen(parPuckID, annahmeTiming, parVonWegpunkt);
        puckAnKelleKleben(true,spielfeldScript.GetPuck(parPuckID));
    }

    /// <summary>
    /// Needs a held puck. The puck is moved to the target's "Container/ZielOrt" before the shot is
    /// recorded, so the animation gets the target position. It is released afterwards, and because
    /// release keeps world position, it stays at the target under the field.
    /// </summary>
    public void SchussAufTor(Transform parTorOderTiny) // wird im Editor eigentlich nur aufgerufen, wenn SnapShot != null ist.
    {
        puckAmStock.position = parTorOderTiny.Find("Container/ZielOrt").position;
        spielerAnimation.Action_SchussAufTor(puckAmStock.GetComponent<Puck>().GetPuckID(),puckAmStock.position);
        puckAnKelleKleben(false, puckAmStock);
    }

    /// <summary>
    /// Needs a held puck and at least one entry in stellen. The whole list is recorded, and the
    /// puck is left at the last entry. Example: with three points, it ends on stellen[2] once
    /// released.
    /// </summary>
    public void DumpIn( List<Vector3> stellen)
    {
        spielerAnimation.Action_DumpIn(puckAmStock.GetComponent<Puck>().GetPuckID(), stellen);
        puckAmStock.position = stellen[stellen.Count - 1];
        puckAnKelleKleben(false, puckAmStock);
    }

    /// <summary>
    /// Places the player at the position and body rotation the path has at parTime. oldPosition is
    /// not updated, so a drag that follows measures its heading from the previous reference.
    /// </summary>
    public void RunToTime(float parTime)
    {
        transform.localPosition = spielerAnimation.GetPositionAufLaufweg(parTime);
        bodyTr.localEulerAngles = new Vector3(0, spielerAnimation.GetKoerperRotationAufLaufweg(parTime), 0);
    }

    /// <summary>
    /// The timing shadow follows the path position at parTime in world space. Its height is forced
    /// to 2.7, so only x and z come from the path.
    /// </summary>
    public void MoveTimingSchattenToTime(float parTime)
    {
        timingSchattenPos = spielerAnimation.GetPositionAufLaufweg(parTime);
        timingSchattenPos.y = 2.7f;
        timingSchatten.position = timingSchattenPos;
    }

    /// <summary>
    /// Returns the shadow to local (0, 2.7, 0) under its parent, so it sits on the player again.
    /// </summary>
    public void TimingSchattenReset()
    {
        timingSchatten.localPosition = new Vector3(0, 2.7f, 0);
    }

    /// <summary>
    /// The viewport rect is set whether the camera is being switched on or off. On mobile it covers
    /// the whole screen. Otherwise it starts 10.3% above the bottom and is 76.8% high in PLAYER
    /// state (top edge at 0.871) or 71.2% high elsewhere (top edge at 0.815), leaving screen strips
    /// above and below.
    /// </summary>
    public void FirstPersonCamOn(bool par)
    {        
            transform.Find("Container/Blick/Camera").GetComponent<Camera>().enabled = par;

            if (CreatorControl.Instance.MobileVersion)
            {
                Rect rect = new Rect(0f, 0f, 1f, 1f);
                transform.Find("Container/Blick/Camera").GetComponent<Camera>().rect = rect;  
            }           
            else
            {
                if (CreatorGUI.Instance.GetCreatorState() == CreatorState.PLAYER)
                {
                    Rect rect = new Rect(0, 0.103f, 1, 0.768f);
                    transform.Find("Container/Blick/Camera").GetComponent<Camera>().rect = rect;
                }
                else
                {
                    Rect rect = new Rect(0, 0.103f, 1, 0.712f);
                    transform.Find("Container/Blick/Camera").GetComponent<Camera>().rect = rect;
                }
            }

        // Damping, touch input and head following all follow the same flag. FollowHead also
        // receives the player position.
        blickVerhalten.SetPlayDampingOn(par);
        blickVerhalten.SetListenToTouch(par);
        transform.Find("Container/Blick/Camera").GetComponent<FollowHead>().SetOn(par, spielerDM.SpielerPosition);
       
    }

    /// <summary>
    /// Uses the same viewport rules as FirstPersonCamOn, but for the outer camera. It also tells
    /// BlickVerhalten that the third-person view is active. No FollowHead call is made here.
    /// </summary>
    public void ThirdPersonCamOn(bool par)
    {     
            transform.Find("Container/Blick/AussenCamera").GetComponent<Camera>().enabled = par;
            transform.Find("Container/Blick").GetComponent<BlickVerhalten>().SetThirdPersonCamOn(par);

            if (CreatorControl.Instance.MobileVersion)
            {
                Rect rect = new Rect(0f, 0f, 1f, 1f); 
                transform.Find("Container/Blick/AussenCamera").GetComponent<Camera>().rect = rect;
            }
            else
            {
                if (CreatorGUI.Instance.GetCreatorState() == CreatorState.PLAYER)
                {
                    Rect rect = new Rect(0, 0.103f, 1, 0.768f);
                    transform.Find("Container/Blick/AussenCamera").GetComponent<Camera>().rect = rect; 
                }
                else
                {
                    Rect rect = new Rect(0, 0.103f, 1, 0.712f);
                    transform.Find("Container/Blick/AussenCamera").GetComponent<Camera>().rect = rect;
                }
            }

        // Damping and touch use the same BlickVerhalten switches as the first-person view, so
        // turning one view off also turns these off for the other.
        blickVerhalten.SetPlayDampingOn(par);
        blickVerhalten.SetListenToTouch(par);
    }

    /// <summary>
    /// Needs a waypoint at or before parTime. Possession is made to match that waypoint's event: a
    /// free player or a releasing event drops any held puck; otherwise the player ends up holding
    /// exactly the event's puck. Example: holding puck 2 at an event for puck 3 releases 2 onto the
    /// field and attaches 3; holding 3 at that event changes nothing.
    /// </summary>
    public void DoEvent(float parTime)
    {
        tempSW = spielerAnimation.GetWegpunktVorherGleich(parTime);
        if (tempSW.SpielerEvent.BeteiligtePuckID == -1 || tempSW.SpielerEvent.IstPuckAbgabeEvent()) // spiler ist frei bzw. ich gebe den Puck ab
        {
            if(GetHatPuck())
               puckAnKelleKleben(false, puckAmStock); // dann drückt man den bislang noch da liegenden puck weg
        }
        else
        {
            if (!GetHatPuck())  // Spieler hat keinen Puck
                puckAnKelleKleben(true, spielfeldScript.GetPuck(tempSW.SpielerEvent.BeteiligtePuckID)); // der Spieler hat nun diesen einen angegebenen Puck
            else
            {
                // The current puck is released before the other is attached, so the old puck is
                // not left parented to the stick.
                if (GetPuckAmStockID() != tempSW.SpielerEvent.BeteiligtePuckID)
                {
                    puckAnKelleKleben(false, puckAmStock); // dann drückt man den bislang noch da liegenden puck weg
                    puckAnKelleKleben(true, spielfeldScript.GetPuck(tempSW.SpielerEvent.BeteiligtePuckID)); // der Spieler hat nun diesen einen angegebenen Puck
                }
            }
        }

        // The gaze target comes from the same event: a focus rotation when the event has one,
        // otherwise no target.
        if (tempSW.SpielerEvent.GetHatBlickFokus())
            blickVerhalten.SetZiel(tempSW.SpielerEvent.BlickRotation);
        else
            blickVerhalten.SetKeinZiel();       
    }

    /// <summary>
    /// Sets and clears the held puck. parPuck must not be null. Attaching marks the puck as not
    /// free, parents it under the stick position keeping world position, and then zeroes its local
    /// position so it snaps onto the blade. Releasing stops its spin, marks it free, and parents it
    /// under the object named "Spielfeld" keeping world position. Both ways clear amPuckAufnehmen.
    /// </summary>
    private void puckAnKelleKleben(bool par, Transform parPuck)
    {
        if (par)
        {
            parPuck.GetComponent<Puck>().SetFrei(false);
            parPuck.SetParent(transform.Find("Container/Body/KellenPosition"), true);
            // SetParent with world position kept recomputes localScale against the new parent. A
            // y-scale below 0.1 is replaced by (1, 0.8, 1).
            if(parPuck.localScale.y <0.1f)
                parPuck.localScale = new Vector3(1, 0.8f, 1);
            parPuck.localPosition = new Vector3(0, 0, 0);
            // The id and reference are set after parenting, so GetHatPuck turns true only once the
            // puck sits on the stick.
            puckAmStockID = parPuck.GetComponent<Puck>().GetPuckID();
            puckAmStock = parPuck;

            amPuckAufnehmen = false;
            puckAmStock.GetComponent<Puck>().BallDrehen(true, false, 0, true);
        }
        else
        {           
            parPuck.GetComponent<Puck>().BallDrehen(false, false, 0, false);
            parPuck.GetComponent<Puck>().SetFrei(true);
            // "Spielfeld" is looked up by name on every release, so the field object has to carry
            // exactly that name.
            parPuck.SetParent(GameObject.Find("Spielfeld").transform, true);
            if (parPuck.localScale.y < 0.1f)
                parPuck.localScale = new Vector3(1, 0.8f, 1);
            // Clearing both fields ends possession. GetHatPuck turns false and later releases need
            // a new puck.
            puckAmStockID = -1;
            puckAmStock = null;

            amPuckAufnehmen = false;
        }
    }   

    /// <summary>
    /// Needs a held puck, since puckAmStock is passed straight to the release.
    /// </summary>
    public void PuckLosLassen()
    {
        puckAnKelleKleben(false, puckAmStock); 
    }

    public bool GetVorwaertsFahren()
    {
        return vorwaertsFahren;
    }

    /// <summary>
    /// Decides only by the id, because puckAmStock can hold a nearby candidate while nothing is
    /// held.
    /// </summary>
    public bool GetHatPuck()
    {
        if (puckAmStockID == -1)
            return false;
        return true;
    }

    public Transform GetPuckAmStock()
    {
        return puckAmStock;
    }

    public short GetPuckAmStockID()
    {
        return puckAmStockID;
    }  

    /// <summary>
    /// Time of the last waypoint on the path, as reported by SpielerAnimation.
    /// </summary>
    public float GetMaxZeit()
    {
        return spielerAnimation.GetLetzterWegpunktDM().Timing;
    }

    public float GetStartZeit()
    {
        // Time of the first waypoint, index 0, so the path needs at least one waypoint.
        return spielerAnimation.GetWegpunkt(0).Timing;
    }

    public SpielerAnimation GetSpielerAnimation()
    {
        return spielerAnimation;
    }

    public bool GetIstRechtshaendler()
    {
        return spielerDM.IstRechtsHaender;
    }

    public bool GetAmPuckAufnehmen()
    {
        return amPuckAufnehmen;
    }

    public short GetBlock()
    {
        return spielerDM.Block;
    }

    /// <summary>
    /// Blocks 1 to 6 map in order to red, yellow, green, blue, white and grey icon colours.
    /// Example: block 4 returns IconBlue. Any other value prints a message and returns cyan.
    /// </summary>
    public Color GetBlockIconFarbe()
    {
        switch (spielerDM.Block)
        {
            case 1:
                return IconRed;
            case 2:
                return IconYellow;
            case 3:
                return IconGreen;
            case 4:
                return IconBlue;
            case 5:
                return IconWhite;
            case 6:
                return IconGrey;
            default:
                print("falscher block!!");
                return Color.cyan;
        }
    }

    public short GetSpielerID()
    {
        return spielerDM.SpielerID;
    }

    public short GetNummer()
    {
        return spielerDM.Nummer;
    }

    public Spieler_DataModel GetSpielerDM()
    {
        return spielerDM;
    }

    public SpielerPosition GetSpielerPosition()
    {
        return spielerDM.SpielerPosition;
    }

    /// <summary>
    /// Top view keeps the position sprite and number label at local rotation (90, 0, 0); any other
    /// view uses (90, 270, 0). The start icon of the animation is turned too unless
    /// auchAufStartIcon is false.
    /// </summary>
    public void SetOrientierungNachOben(bool par, bool auchAufStartIcon = true)
    {
        if (par)
        {
            transform.Find("Container/Position").localEulerAngles = new Vector3(90, 0, 0);
            transform.Find("Container/Nummer").localEulerAngles = new Vector3(90, 0, 0);
        }
        else
        {
            transform.Find("Container/Position").localEulerAngles = new Vector3(90, 270, 0);
            transform.Find("Container/Nummer").localEulerAngles = new Vector3(90, 270, 0);
        }
        if (auchAufStartIcon)
            spielerAnimation.StartIconOrientationOben(par);
    }

    /// <summary>
    /// Stores the position, hides all three body models, then enables only the one that belongs to
    /// the position. It also sets the position sprite and lets the animation derive a default skate
    /// speed from the speed setting for that position. An unknown value prints a message and leaves
    /// every model hidden. The number label and the icon colour also branch on COACH, but they
    /// change only when SetPlayerIconNummer or SetBlock run.
    /// </summary>
    public void SetSpielerPosition(SpielerPosition par)
    {
        spielerDM.SpielerPosition = par;
        activateModel("hockeyPlayer012x", false);
        activateModel("Goalie_Model", false);
        activateModel("Trainer_Model", false);
        switch (par)
        {
            case SpielerPosition.STURM:
                transform.Find("Container/Position").GetComponent<SpriteRenderer>().sprite = PlayerIconPosOff;
                activateModel("hockeyPlayer012x", true);
               spielerAnimation.CalculateDefaultSkateSpeedFromLastPathAndSetItIfNecessaryOtherwiseSet(ObjectCreatorLogic.Instance.GetSpeedSettingFromPlayerPos(SpielerPosition.STURM));
                break;
            case SpielerPosition.VERTEIDIGUNG:
                 transform.Find("Container/Position").GetComponent<SpriteRenderer>().sprite = PlayerIconPosDef;
                activateModel("hockeyPlayer012x", true);
               spielerAnimation.CalculateDefaultSkateSpeedFromLastPathAndSetItIfNecessaryOtherwiseSet(ObjectCreatorLogic.Instance.GetSpeedSettingFromPlayerPos(SpielerPosition.VERTEIDIGUNG));
                break;
            case SpielerPosition.TORHUETER:
                 transform.Find("Container/Position").GetComponent<SpriteRenderer>().sprite = PlayerIconPosGoa;
                activateModel("Goalie_Model", true);
               spielerAnimation.CalculateDefaultSkateSpeedFromLastPathAndSetItIfNecessaryOtherwiseSet(ObjectCreatorLogic.Instance.GetSpeedSettingFromPlayerPos(SpielerPosition.TORHUETER));
                break;
            case SpielerPosition.COACH:
                 transform.Find("Container/Position").GetComponent<SpriteRenderer>().sprite = PlayerIconPosOff;
                activateModel("Trainer_Model", true);
               spielerAnimation.CalculateDefaultSkateSpeedFromLastPathAndSetItIfNecessaryOtherwiseSet(ObjectCreatorLogic.Instance.GetSpeedSettingFromPlayerPos(SpielerPosition.COACH));
                break;
            default:
                print("achtung darf nicht vorkommen");
                break;
        }
        // Gear follows the currently selected sport and the new position, so wheels, texture and
        // stick match the model just enabled.
        setGear(CreatorControl.Instance.SportSelected, par);
    }

    /// <summary>
    /// Searches "Container/Body/" plus the model name. GetComponentInChildren&lt;Transform&gt;
    /// returns the model's own Transform, so the loop walks its direct children. Leaf children with
    /// a Renderer are switched, and branches go to digDeeperOrSetRenderer. A transform that has
    /// children is never switched itself, even if it has a Renderer.
    /// </summary>
    private void activateModel(string model, bool parActivate)
    {
        Transform tr = transform.Find("Container/Body/" + model);

        foreach (Transform child in tr.GetComponentInChildren<Transform>())
        {
            if (child.childCount > 0)
                digDeeperOrSetRenderer(child, parActivate);
            else
            {
                if (child.GetComponent<Renderer>() != null)
                {
                    child.GetComponent<Renderer>().enabled = parActivate;
                }
            }
        }

        // Only activation updates the cached animation. Deactivating a model leaves the previous
        // reference in place.
        if (parActivate)
            activeModellAnimation = tr.GetComponent<ModellAnimation>();
    }

    /// <summary>
    /// Shows wheels, jersey texture and stick to match the sport. Sports other than INLINE,
    /// EISHOCKEY and RINGETTE change nothing, so the previous gear stays visible. The goalie only
    /// gets wheels toggled, and the coach keeps its texture.
    /// </summary>
    private void setGear(Sportmode parSport, SpielerPosition parPos)
    {
        switch (parPos)
        {
            case SpielerPosition.STURM:
            case SpielerPosition.VERTEIDIGUNG:
                if (parSport == Sportmode.INLINE) // man ist Verteidiger oder Stürmer eine Inline Skate ist angezogen und der Innline Stock ist sichtbar
                {
                    // Four roller meshes per foot, named "Rolle" to "Rolle (3)", each reached by
                    // its full bone path; all eight are switched together.
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = true;                   
                    // Renderer.materials returns this renderer's own material instances, so the
                    // texture change affects this player only.
                    transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = PlayerInline;

                    // Exactly one of the two sticks is shown: the hockey stick for INLINE and
                    // EISHOCKEY, the stick under the right hand for RINGETTE.
                    transform.Find("Container/Body/hockeyPlayer012x/Hockey_Stick").GetComponent<SkinnedMeshRenderer>().enabled = true;
                    transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/spine/chest/upper_arm.R/forearm.R/hand.R/hockeystick/hockeystick_end/Ringette_Stick").GetComponent<MeshRenderer>().enabled = false;
                }
                else
                {
                    if (parSport == Sportmode.EISHOCKEY) // man ist Verteidiger oder Stürmer im AUsgangsmodell 
                    {
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                        // EISHOCKEY hides the rollers and puts the default texture back, undoing
                        // an earlier INLINE or RINGETTE setup.
                        transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = PlayerDefault;

                        transform.Find("Container/Body/hockeyPlayer012x/Hockey_Stick").GetComponent<SkinnedMeshRenderer>().enabled = true;
                        transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/spine/chest/upper_arm.R/forearm.R/hand.R/hockeystick/hockeystick_end/Ringette_Stick").GetComponent<MeshRenderer>().enabled = false;
                    }
                    else
                    {
                        if (parSport == Sportmode.RINGETTE)
                        {                                 // Hockey Stock wird desactiviert
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;                            
                            // RINGETTE hides the rollers like EISHOCKEY but uses the same texture
                            // as INLINE.
                            transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = PlayerInline;

                            transform.Find("Container/Body/hockeyPlayer012x/Hockey_Stick").GetComponent<SkinnedMeshRenderer>().enabled = false;
                            transform.Find("Container/Body/hockeyPlayer012x/metarig/root/hips_Main/hips_bone/hips/spine/chest/upper_arm.R/forearm.R/hand.R/hockeystick/hockeystick_end/Ringette_Stick").GetComponent<MeshRenderer>().enabled = true;
                        }          
                    }
                }
                break;

            // The coach model gets the same roller and stick switching as the skater, under its
            // own model path.
            case SpielerPosition.COACH:
                if (parSport == Sportmode.INLINE)
                {
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = true;
                    

                    transform.Find("Container/Body/Trainer_Model/Hockey_Stick").GetComponent<SkinnedMeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/spine/chest/upper_arm.R/forearm.R/hand.R/hockeystick/hockeystick_end/Ringette_Stick").GetComponent<MeshRenderer>().enabled = false;
                }
                else
                {
                    if (parSport == Sportmode.EISHOCKEY)
                    {
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                                                

                        transform.Find("Container/Body/Trainer_Model/Hockey_Stick").GetComponent<SkinnedMeshRenderer>().enabled = true;
                        transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/spine/chest/upper_arm.R/forearm.R/hand.R/hockeystick/hockeystick_end/Ringette_Stick").GetComponent<MeshRenderer>().enabled = false;
                    }
                    else
                    {
                        if (parSport == Sportmode.RINGETTE)
                        {                                 // Hockey Stock wird desactiviert
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.L/shin.L/foot.L/foot.L_end/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/thigh.R/shin.R/foot.R/foot.R_end/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                           

                            transform.Find("Container/Body/Trainer_Model/Hockey_Stick").GetComponent<SkinnedMeshRenderer>().enabled = false;
                            transform.Find("Container/Body/Trainer_Model/metarig/root/hips_Main/hips_bone/hips/spine/chest/upper_arm.R/forearm.R/hand.R/hockeystick/hockeystick_end/Ringette_Stick").GetComponent<MeshRenderer>().enabled = true;
                        }
                    }
                }
                break;
            // The goalie rig uses different bone names, so it has its own roller paths; its stick
            // is not touched.
            case SpielerPosition.TORHUETER:
                if (parSport == Sportmode.INLINE) // Meistens ist auch goalies bei den Goalieschonern einen inline Skate angebracht, wenn Inline Sport ausgewählt wird.
                {
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = true;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = true;
                }
                else
                {
                    // EISHOCKEY and RINGETTE both hide the goalie rollers.
                    if (parSport == Sportmode.EISHOCKEY || parSport == Sportmode.RINGETTE)
                    {
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/L_Leg_null/L_Hip_jnt/L_Knee_jnt/L_Foot_jnt/L_Toe_jnt/RollersL/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle (1)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle (2)").GetComponent<MeshRenderer>().enabled = false;
                        transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/R_Leg_null/R_Hip_jnt/R_Knee_jnt/R_Foot_jnt/R_Toe_jnt/RollersR/Rolle (3)").GetComponent<MeshRenderer>().enabled = false;
                    }
                }
                break;
            default:
                // Reached for any position other than the four handled cases; gear is left
                // unchanged.
                print("Achtung dies Position wurde nicht berücksichtigt!");
                break;
        }
    }

    /// <summary>
    /// Depth-first walk through the subtree that switches only the renderers on leaf transforms,
    /// with the same rule as activateModel.
    /// </summary>
    private void digDeeperOrSetRenderer(Transform parTr, bool parBool)
    {       
        foreach (Transform child in parTr.GetComponentInChildren<Transform>())
        {
            if (child.childCount > 0)
                digDeeperOrSetRenderer(child, parBool);
            else
            {
                if (child.GetComponent<Renderer>() != null)
                {
                    child.GetComponent<Renderer>().enabled = parBool;
                }
            }
        }
    }

    /// <summary>
    /// Stores the number first, so the data model keeps the value even when nothing is displayed
    /// for it. For the coach the text is white: a positive number gets a "C" prefix (7 becomes
    /// "C7"), and 0 shows "C". For everyone else the text is black: positives show as digits and 0
    /// shows nothing.
    /// </summary>
    public void SetPlayerIconNummer(short par)
    {
        spielerDM.Nummer = par; 
               
        if (spielerDM.SpielerPosition == SpielerPosition.COACH)
        {
            transform.Find("Container/Nummer").GetComponent<TextMesh>().color = Color.white;
            if (par > 0)
                transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "C" + par.ToString();
            else
            {
                if(par == 0)
                    transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "C";
                else
                    Debug.LogError("Achtung dier Spielernummer wurde falsch gesetzt für den Coach!");
            }
        }
        else
        {
            transform.Find("Container/Nummer").GetComponent<TextMesh>().color = Color.black;
            if (par > 0)
                transform.Find("Container/Nummer").GetComponent<TextMesh>().text = par.ToString();
            else
            {
                // Reached only for values of 0 or less, so only negative PlayerNumberKennung codes
                // can match these cases; each one shows a short role label.
                switch (par)
                {
                    case 0:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "";
                        break;
                    case (short)PlayerNumberKennung.CAPTAIN:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "C";
                        break;
                    case (short)PlayerNumberKennung.ASSISTENT_CAPTAIN_LEFT:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "L";
                        break;
                    case (short)PlayerNumberKennung.ASSISTENT_CAPTAIN_RIGHT:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "R";
                        break;
                    case (short)PlayerNumberKennung.STURM_LEFT:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "LW";
                        break;
                    case (short)PlayerNumberKennung.STURM_RIGHT:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "RW";
                        break;
                    case (short)PlayerNumberKennung.DEFENCE_LEFT:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "LD";
                        break;
                    case (short)PlayerNumberKennung.DEFENCE_RIGHT:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "RD";
                        break;
                    case (short)PlayerNumberKennung.GOALIE:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "G";
                        break;
                    case (short)PlayerNumberKennung.FORWARD:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "F";
                        break;
                    case (short)PlayerNumberKennung.DEFENCEMAN:
                        transform.Find("Container/Nummer").GetComponent<TextMesh>().text = "D";
                        break;
                    default:
                        // An unlisted negative value prints a message and keeps the old label
                        // text.
                        print("Achtung, Nummer zu klein, dies darf nicht vorkommen!");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the label text rather than the stored number. Example: a coach with number 7 yields
    /// "C7", and a player with number 0 yields an empty string.
    /// </summary>
    public string GetPlayerIconNummer()
    {
        return transform.Find("Container/Nummer").GetComponent<TextMesh>().text;
    }

    /// <summary>
    /// Right-handed players get the stick icon at (90, 180, 0) and all three models mirrored by a
    /// negative x scale. Left-handed ones get (270, 0, 0) and positive scales. The size stays the
    /// same; only the sign of x flips.
    /// </summary>
    public void SetIstRechtshaender(bool par)
    {
        spielerDM.IstRechtsHaender = par;

        if (par)
        {
            transform.Find("Container/Body/StockIcon").localEulerAngles = new Vector3(90, 180, 0);

            transform.Find("Container/Body/hockeyPlayer012x").localScale = new Vector3(-0.75f, 0.75f, 0.75f);
            transform.Find("Container/Body/Trainer_Model").localScale = new Vector3(-0.75f, 0.74f, 0.75f);
            transform.Find("Container/Body/Goalie_Model").localScale = new Vector3(-1.2f, 1.2f, 1.2f);
        }
        else
        {
            transform.Find("Container/Body/StockIcon").localEulerAngles = new Vector3(270, 0, 0);

            transform.Find("Container/Body/hockeyPlayer012x").localScale = new Vector3(0.75f, 0.75f, 0.75f);
            transform.Find("Container/Body/Trainer_Model").localScale = new Vector3(0.75f, 0.74f, 0.75f);
            transform.Find("Container/Body/Goalie_Model").localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
    }

    /// <summary>
    /// Stores the block, then colours the player. A coach gets a black position icon and no model
    /// colouring. For blocks 1 to 6, the icon, the goalie body and FixSphere tint, and the skater
    /// jersey colour are all set, whichever model is currently shown. An unknown block prints a
    /// message and keeps the old colours.
    /// </summary>
    public void SetBlock(short par)
    {
        spielerDM.Block = par;

        if (spielerDM.SpielerPosition == SpielerPosition.COACH) // setze Icon Farbe, Schläger Feinfarbe und Modell Color nur wenn es kein Coach ist
        {
            transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = Color.black;
        }
        else
        {
            switch (par)
            {
                case 1: // Rot
                    transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = IconRed;
                    // Renderer.material gives this renderer its own material instance, so the tint
                    // affects only this player.
                    transform.Find("Container/Body/Goalie_Model/null/main/player_obj/player").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieRed);
                    transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<Renderer>().material.color = Red;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Master_con_/Torso_con_/FixSphere").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieRed);
                    break;
                case 2: // Gelb
                    transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = IconYellow;
                    transform.Find("Container/Body/Goalie_Model/null/main/player_obj/player").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieYellow);
                    transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<Renderer>().material.color = Yellow;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Master_con_/Torso_con_/FixSphere").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieYellow);
                    break;
                case 3: // Grün
                    transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = IconGreen;
                    transform.Find("Container/Body/Goalie_Model/null/main/player_obj/player").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieGreen);
                    transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<Renderer>().material.color = Green;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Master_con_/Torso_con_/FixSphere").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieGreen);
                    break;
                case 4: // Blau
                    transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = IconBlue;
                    transform.Find("Container/Body/Goalie_Model/null/main/player_obj/player").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieBlue);
                    transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<Renderer>().material.color = Blue;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Master_con_/Torso_con_/FixSphere").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieBlue);
                    break;
                case 5: // Weiß
                    transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = IconWhite;
                    transform.Find("Container/Body/Goalie_Model/null/main/player_obj/player").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieWhite);
                    transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<Renderer>().material.color = White;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Master_con_/Torso_con_/FixSphere").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieWhite);
                    break;
                case 6: // Grau
                    transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = IconGrey;
                    transform.Find("Container/Body/Goalie_Model/null/main/player_obj/player").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieGrey);
                    transform.Find("Container/Body/hockeyPlayer012x/Player_Cunucks").GetComponent<Renderer>().material.color = Grey;
                    transform.Find("Container/Body/Goalie_Model/null/main/Charakter/Biped_rig/Master_con_/Torso_con_/FixSphere").GetComponent<Renderer>().material.SetColor("_TintColor", GoalieGrey);
                    break;
                default: print("falscher block");
                    break;
            }
        }
    }

    /// <summary>
    /// Changes only when the flag differs from the current one. It switches every renderer under
    /// "Animation" except the one on that object itself, which SetSelected handles.
    /// GetComponentsInChildren without arguments skips inactive objects.
    /// </summary>
    public void SetNotationEin(bool par)
    {
        if (par != notationenEin)
        {
            notationenEin = par;

            foreach (Renderer rend in transform.Find("Animation").GetComponentsInChildren<Renderer>())
            {
                if(rend.transform.name != "Animation")
                    rend.enabled = notationenEin;
            }
        }
    }

    public bool GetNotationEin()
    {
        return notationenEin;
    }

    public ModellAnimation GetActiveModellAnimation()
    {
        return activeModellAnimation;
    }    

    /// <summary>
    /// Grey affects only the position icon. Turning it off runs SetBlock again, which also
    /// re-applies the model colours, or black for a coach.
    /// </summary>
    public void SetFarbeGrau(bool par)
    {
        if (par)
        {
            transform.Find("Container/Position").GetComponent<SpriteRenderer>().color = Color.grey;
        }
        else
            SetBlock(spielerDM.Block);
    }

    /// <summary>
    /// Starts or stops the Rotator component on the "Rotator" child.
    /// </summary>
    public void StartRotator(bool par)
    {
        transform.Find("Rotator").GetComponent<Rotator>().SetOn(par);
    }

    /// <summary>
    /// Needs at least one waypoint. The player snaps to the last waypoint's position and body
    /// rotation, and the drag reference is reset to this spot.
    /// </summary>
    public void MoveToLetzterWegpunktAndRotate()
    {
        transform.localPosition = spielerAnimation.GetLetzterWegpunktDM().Position;
        bodyTr.localEulerAngles = new Vector3(0, spielerAnimation.GetLetzterWegpunktDM().KoerperRotation, 0);

        setOldPositionToLocalPosition();
    }

    /// <summary>
    /// At the default place the select marker sits at local (0, 0.05, 0) with scale 5.4. Otherwise
    /// it moves to the world x and z of the given point at world height 0.05, with the smaller
    /// scale 4.4.
    /// </summary>
    public void SetzeMarkerIconPosition(bool anDefaultStelle, Vector3 oderAnGlobalePosition = new Vector3())
    {    
        if (anDefaultStelle)
        {
            transform.Find("Container/Select").localPosition = new Vector3(0, 0.05f, 0);
            transform.Find("Container/Select").localScale = new Vector3(5.4f, 5.4f, 1.8f);           
        }
        else
        {
            transform.Find("Container/Select").position = new Vector3(oderAnGlobalePosition.x, 0.05f, oderAnGlobalePosition.z);
            transform.Find("Container/Select").localScale = new Vector3(4.4f, 4.4f, 1.8f);
        }
    }

    /// <summary>
    /// Shows or hides only the select sprite; its colour and position stay as they are.
    /// </summary>
    public void MarkerEinblenden(bool par)
    {
        transform.Find("Container/Select").GetComponent<SpriteRenderer>().enabled = par;
    }

    /// <summary>
    /// Marking first resets the marker to its default place. In ocMode the hook gets colour 2 and a
    /// working collider only when activateHook is set. The delete button is shown and clickable
    /// only when the field data reports no events linking this player's id to other players.
    /// Without ocMode only the marker colour changes. Unmarking disables the hook and the delete
    /// button.
    /// </summary>
    public void MarkPlayer(bool par, bool ocMode, bool activateHook)
    {
        if (par)
        {
            SetzeMarkerIconPosition(true);

            if (ocMode)
            {               
                transform.Find("Container/Select").GetComponent<ColorSetter>().SetUnitySpriteColor(2);
                
                if (activateHook)
                {
                    transform.Find("Rotator/Hook").GetComponent<ColorSetter>().SetUnitySpriteColor(2);
                    transform.Find("Rotator/Hook").GetComponent<Collider>().enabled = true;
                }

                if (!spielfeldScript.GetSpielfeldDM().HatSpielerEventsMitAnderenSpielern(GetSpielerDM().SpielerID))
                {
                    transform.Find("Delete").GetComponent<Renderer>().enabled = true;
                    transform.Find("Delete/Tex").GetComponent<Renderer>().enabled = true;
                    transform.Find("Delete").GetComponent<Collider>().enabled = true;
                }
                else
                {
                    transform.Find("Delete").GetComponent<Renderer>().enabled = false;
                    transform.Find("Delete/Tex").GetComponent<Renderer>().enabled = false;
                    transform.Find("Delete").GetComponent<Collider>().enabled = false;
                }
            }
            else
            {
                transform.Find("Container/Select").GetComponent<ColorSetter>().SetUnitySpriteColor(1);
            }
               

        }
        else
        {
            transform.Find("Container/Select").GetComponent<ColorSetter>().SetUnitySpriteColor(3);
            transform.Find("Rotator/Hook").GetComponent<ColorSetter>().SetUnitySpriteColor(3);
            transform.Find("Rotator/Hook").GetComponent<Collider>().enabled = false;
            transform.Find("Delete").GetComponent<Renderer>().enabled = false;
            transform.Find("Delete/Tex").GetComponent<Renderer>().enabled = false;
            transform.Find("Delete").GetComponent<Collider>().enabled = false;
        }
    }

    /// <summary>
    /// Turns off only the first-person camera and its damping, then snaps to the end of the path.
    /// Possession then follows the last waypoint. If its event names a puck and is not a pass,
    /// shot, dump-in or drop, that puck is attached; otherwise any held puck is released.
    /// </summary>
    public void UnselectPlayerDisableCamSetToEndPosAndRotAndHandlePuck() // be careful: bei jeder update Preview ist auch diese Methode der Mittelpunkt!! Nicht in suspicius codepaths setzen, die performe relevant sind, dafür ist er nämlich zu groß
    {
        transform.Find("Container/Blick/Camera").GetComponent<Camera>().enabled = false;
        blickVerhalten.SetPlayDampingOn(false);       

        MoveToLetzterWegpunktAndRotate(); // ideal falls die Update Runner aus irgendeinem Grund hier stehen bleiben, können so die Spieler an Ihrer finalen Position bleiben und ihre Enddrhung beibehalten            

         if (spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.BeteiligtePuckID != -1 &&
             spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.OnIceEventType != OnIceEventType.PASS &&
             spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.OnIceEventType != OnIceEventType.SCHUSS_GEZOGEN &&
             spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.OnIceEventType != OnIceEventType.SCHUSS_SLAP &&
             spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.OnIceEventType != OnIceEventType.SCHUSS_SNAP &&
             spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.OnIceEventType != OnIceEventType.SCHUSS_BACKHAND &&
             spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.OnIceEventType != OnIceEventType.PUCK_DUMP_IN
             && spielerAnimation.GetLetzterWegpunktDM().SpielerEvent.OnIceEventType != OnIceEventType.PUCK_DROP)// der Spieler bzw. Der Editing Zeiger endet auf einen Puck
         {
             // The puck id is read from the data model's last waypoint. If the field has no puck
             // with that id, possession is left unchanged.
             Transform puck = spielfeldScript.GetPuck(spielerDM.SpielerWegpunkte[spielerDM.SpielerWegpunkte.Count - 1].SpielerEvent.BeteiligtePuckID);
             if (puck != null)
                 puckAnKelleKleben(true, puck);
         }
         else // der Spieler endet nicht auf irgendeinem puck
         {
             // Releases only when a puck is actually held, because releasing needs a non-null
             // puckAmStock.
             if (puckAmStockID != -1)
                 puckAnKelleKleben(false, puckAmStock);
         }          
    }

}
