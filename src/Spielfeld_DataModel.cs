/*
 * Holds everything placed on one field: thirteen lists of object models, one per kind of object,
 * plus one short counter per list for the next ID, a version number and a camera setting. New
 * objects are meant to take the current value of their counter, such as NaechsteGoalID, as their
 * ID and then go through the matching AddNew method, which appends them and raises that counter.
 * The Remove methods only take the object out of the list and leave the counter alone, so through
 * these methods counters only rise. CloneMe builds a copy with cloned elements,
 * AreThereTooManyObjectsOf caps each kind, and CheckAndFixNaechsteIDs raises any counter that has
 * fallen below its list's length.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The attribute lets field-based serializers write the private fields below, so renaming or
/// retyping a field can change what a saved model looks like.
/// </summary>
[Serializable]
public class Spielfeld_DataModel
{
    /// <summary>
    /// One list per object kind. Each is created empty in the constructor, so none is null unless a
    /// caller assigns null through a list property setter.
    /// </summary>
    private List<Spieler_DataModel> spielerListe;
    private List<Puck_DataModel> puckListe;
    private List<Cone_DataModel> coneListe;
    private List<Tire_DataModel> tireListe;
    private List<TireCart_DataModel> tireCartListe;
    private List<RinkDiv_DataModel> rinkDivListe;
    private List<Goal_DataModel> goalListe;
    private List<GoalTiny_DataModel> goalTinyListe;
    private List<Stick_DataModel> stickListe;
    private List<StraightLine_DataModel> linieListe;
    private List<Square_DataModel> squareListe;
    private List<Circle_DataModel> circleListe;
    private List<DrawText_DataModel> textListe;

    /// <summary>
    /// Next ID per object kind. Each starts at 0 because the constructor leaves it at its default.
    /// Each is raised by one in its AddNew method and never lowered there; as a short it wraps from
    /// 32767 to -32768 if incremented past its maximum.
    /// </summary>
    private short naechsteSpielerID;
    private short naechstePuckID;
    private short naechsteConeID;
    private short naechsteTireID;
    private short naechsteTireCartID;
    private short naechsteRinkDivID;
    private short naechsteGoalID;
    private short naechsteGoalTinyID;
    private short naechsteStickID;
    private short naechsteLinieID;
    private short naechsteSquareID;
    private short naechsteCircleID;
    private short naechsteTextID;

    /// <summary>
    /// Copied as-is by CloneMe; nothing else in this class reads or changes it.
    /// </summary>
    private short version;

    /// <summary>
    /// Handed to the clone by plain assignment instead of being cloned like the list elements.
    /// </summary>
    private CameraSetting camSetting;

    /// <summary>
    /// Only the lists are initialised here; the counters and the version stay at 0.
    /// </summary>
    public Spielfeld_DataModel()
    {
        this.spielerListe = new List<Spieler_DataModel>();
        this.puckListe = new List<Puck_DataModel>();
        this.coneListe = new List<Cone_DataModel>();
        this.tireListe = new List<Tire_DataModel>();
        this.tireCartListe = new List<TireCart_DataModel>();
        this.rinkDivListe = new List<RinkDiv_DataModel>();
        this.goalListe = new List<Goal_DataModel>();
        this.goalTinyListe = new List<GoalTiny_DataModel>();
        this.stickListe = new List<Stick_DataModel>();
        this.linieListe = new List<StraightLine_DataModel>();
        this.squareListe = new List<Square_DataModel>();
        this.circleListe = new List<Circle_DataModel>();
        this.textListe = new List<DrawText_DataModel>();
    }

    /// <summary>
    /// Builds a copy whose lists hold clones made by each element's own CloneMe, so editing an
    /// object in the copy's lists does not touch the entries of this model's lists. The counters
    /// are copied first. Elements then go straight into the copy's lists instead of through AddNew,
    /// so the copied counters are not raised a second time.
    /// </summary>
    public Spielfeld_DataModel CloneMe()
    {
        Spielfeld_DataModel cloneDM = new Spielfeld_DataModel();

        cloneDM.NaechsteSpielerID = this.naechsteSpielerID;
        cloneDM.NaechstePuckID = this.naechstePuckID;
        cloneDM.NaechsteConeID = this.naechsteConeID;
        cloneDM.NaechsteTireID = this.naechsteTireID;
        cloneDM.NaechsteTireCartID = this.naechsteTireCartID;
        cloneDM.NaechsteRinkDivID = this.naechsteRinkDivID;
        cloneDM.NaechsteGoalID = this.naechsteGoalID;
        cloneDM.NaechsteGoalTinyID = this.naechsteGoalTinyID;
        cloneDM.NaechsteStickID = this.naechsteStickID;
        cloneDM.NaechsteLineID = this.naechsteLinieID;
        cloneDM.NaechsteSquareID = this.naechsteSquareID;
        cloneDM.NaechsteCircleID = this.naechsteCircleID;
        // This line sets the field directly while its neighbours go through properties; both reach
        // the same field.
        cloneDM.naechsteTextID = this.naechsteTextID;
        cloneDM.Version = this.version;
        // CamSetting goes across by assignment with no CloneMe call.
        cloneDM.CamSetting = this.camSetting;

        foreach (Spieler_DataModel spieler in this.spielerListe)
        {
            cloneDM.SpielerListe.Add(spieler.CloneMe());
        }
        foreach (Puck_DataModel puck in this.puckListe)
        {
            cloneDM.PuckListe.Add(puck.CloneMe());
        }
        foreach (Cone_DataModel cone in this.coneListe)
        {
            cloneDM.ConeListe.Add(cone.CloneMe());
        }
        foreach (Tire_DataModel tire in this.tireListe)
        {
            cloneDM.TireListe.Add(tire.CloneMe());
        }
        foreach (TireCart_DataModel tireCart in this.tireCartListe)
        {
            cloneDM.TireCartListe.Add(tireCart.CloneMe());
        }
        foreach (RinkDiv_DataModel rinkDiv in this.rinkDivListe)
        {
            cloneDM.RinkDivListe.Add(rinkDiv.CloneMe());
        }
        foreach (Goal_DataModel goal in this.goalListe)
        {
            cloneDM.GoalListe.Add(goal.CloneMe());
        }
        foreach (GoalTiny_DataModel tinyGoal in this.goalTinyListe)
        {
            cloneDM.GoalTinyListe.Add(tinyGoal.CloneMe());
        }
        foreach (Stick_DataModel stick in this.stickListe)
        {
            cloneDM.StickListe.Add(stick.CloneMe());
        }
        foreach (StraightLine_DataModel linie in this.linieListe)
        {
            cloneDM.LinieListe.Add(linie.CloneMe());
        }
        foreach (Square_DataModel square in this.squareListe)
        {
            cloneDM.SquareListe.Add(square.CloneMe());
        }
        foreach (Circle_DataModel circle in this.circleListe)
        {
            cloneDM.CircleListe.Add(circle.CloneMe());
        }
        foreach (DrawText_DataModel text in this.textListe)
        {
            cloneDM.TextListe.Add(text.CloneMe());
        }

        return cloneDM;
    }


    /// <summary>
    /// Builds the standard field: an empty model plus two goals placed mirror-wise about 0, one at
    /// -26.69 with -90 and one at 26.69 with 90. Each goal takes the current NaechsteGoalID before
    /// AddNewGoal raises it. The first goal gets 0 and the counter becomes 1; the second gets 1 and
    /// the counter ends at 2.
    /// </summary>
    public static Spielfeld_DataModel GetDetaultDatamodel()
    {
        Spielfeld_DataModel spielfeld_DataModel = new Spielfeld_DataModel();
        Goal_DataModel goalLinks = new Goal_DataModel(spielfeld_DataModel.NaechsteGoalID, -26.69f, 0, -90);
        spielfeld_DataModel.AddNewGoal(goalLinks);

        // The counter is read again only after the first AddNewGoal has raised it; reading it for
        // both goals beforehand would give them the same ID.
        Goal_DataModel goalRechts = new Goal_DataModel(spielfeld_DataModel.NaechsteGoalID, 26.69f, 0, 90);
        spielfeld_DataModel.AddNewGoal(goalRechts);

        return spielfeld_DataModel;
    }

    /// <summary>
    /// Returns a model with empty lists, no goals and every counter at 0, unlike
    /// GetDetaultDatamodel.
    /// </summary>
    public static Spielfeld_DataModel GetDefaultDataModel_ForVideo()
    {
        Spielfeld_DataModel spielfeld_DataModel = new Spielfeld_DataModel();
        return spielfeld_DataModel;
    }

    /// <summary>
    /// Appends without checking the player's ID or whether the object is already in the list, then
    /// raises the counter. Adding the same object twice leaves it in the list twice and the counter
    /// up by two. Every other AddNew method follows the same pattern.
    /// </summary>
    public void AddNewPlayer(Spieler_DataModel parSpielerDM)
    {
        this.spielerListe.Add(parSpielerDM);
        this.naechsteSpielerID++;
    }

    /// <summary>
    /// Removes the first entry equal to the argument. If the entry is absent, List.Remove returns
    /// false, which is discarded here. NaechsteSpielerID is not lowered, so the counter does not
    /// hand out a removed player's ID again. Every other Remove method behaves the same way.
    /// </summary>
    public void RemovePlayer(Spieler_DataModel parSpielerDM)
    {
        this.spielerListe.Remove(parSpielerDM);
    }

    public void AddNewPuck(Puck_DataModel parPuckDM)
    {
        this.puckListe.Add(parPuckDM);
        this.naechstePuckID++;
    }

    public void RemovePuck(Puck_DataModel parPuckDM)
    {
        this.puckListe.Remove(parPuckDM);
    }

    public void AddNewCone(Cone_DataModel parConeDM)
    {
        this.coneListe.Add(parConeDM);
        this.naechsteConeID++;
    }

    public void RemoveCone(Cone_DataModel parConeDM)
    {
        this.coneListe.Remove(parConeDM);
    }
    public void AddNewTire(Tire_DataModel parTireDM)
    {
        this.tireListe.Add(parTireDM);
        this.naechsteTireID++;
    }
    public void AddNewTireCart(TireCart_DataModel parTireCartDM)
    {
        this.tireCartListe.Add(parTireCartDM);
        this.naechsteTireCartID++;
    }

    public void RemoveTire(Tire_DataModel parTireDM)
    {
        this.tireListe.Remove(parTireDM);
    }
    public void RemoveTireCart(TireCart_DataModel parTireCartDM)
    {
        this.tireCartListe.Remove(parTireCartDM);
    }

    public void AddNewRinkDiv(RinkDiv_DataModel parRinkDivDM)
    {
        this.rinkDivListe.Add(parRinkDivDM);
        this.naechsteRinkDivID++;
    }

    public void RemoveRinkDiv(RinkDiv_DataModel parRinkDivDM)
    {
        this.rinkDivListe.Remove(parRinkDivDM);
    }

    public void AddNewGoal(Goal_DataModel parGoalDM)
    {
        this.goalListe.Add(parGoalDM);
        this.naechsteGoalID++;
    }

    public void RemoveGoal(Goal_DataModel parGoalDM)
    {
        this.goalListe.Remove(parGoalDM);
    }
    public void AddNewGoalTiny(GoalTiny_DataModel parGoalTinyDM)
    {
        this.goalTinyListe.Add(parGoalTinyDM);
        this.naechsteGoalTinyID++;
    }

    public void RemoveGoalTiny(GoalTiny_DataModel parGoalTinyDM)
    {
        this.goalTinyListe.Remove(parGoalTinyDM);
    }

    public void AddNewStick(Stick_DataModel parStickDM)
    {
        this.stickListe.Add(parStickDM);
        this.naechsteStickID++;
    }

    public void RemoveStick(Stick_DataModel parStickDM)
    {
        this.stickListe.Remove(parStickDM);
    }

    public void AddNewLinie(StraightLine_DataModel parLinieDM)
    {
        this.linieListe.Add(parLinieDM);
        this.naechsteLinieID++;
    }

    public void RemoveLinie(StraightLine_DataModel parLinieDM)
    {
        this.linieListe.Remove(parLinieDM);
    }

    public void AddNewSquare(Square_DataModel parSquareDM)
    {
        this.squareListe.Add(parSquareDM);
        this.naechsteSquareID++;
    }

    public void RemoveSquare(Square_DataModel parSquareDM)
    {
        this.squareListe.Remove(parSquareDM);
    }

    public void AddNewCircle(Circle_DataModel parCircleDM)
    {
        this.circleListe.Add(parCircleDM);
        this.naechsteCircleID++;
    }
    public void RemoveCircle(Circle_DataModel parCircleDM)
    {
        this.circleListe.Remove(parCircleDM);
    }
    public void AddNewDrawText(DrawText_DataModel parTextDM)
    {
        this.textListe.Add(parTextDM);
        this.naechsteTextID++;
    }
    public void RemoveDrawText(DrawText_DataModel parTextDM)
    {
        this.textListe.Remove(parTextDM);
    }

    /// <summary>
    /// Linear search by SpielerID that returns the first match, or null when no player has that ID.
    /// </summary>
    public Spieler_DataModel GetSpielerDM(short parID)
    {
        foreach (Spieler_DataModel spielerDM in this.spielerListe)
        {
            if (spielerDM.SpielerID == parID)
            {
                return spielerDM;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the last element by position. That is the most recently added player only if nothing
    /// was inserted elsewhere through SpielerListe. With an empty list the index is -1 and List
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public Spieler_DataModel GetLetztesSpielerDMInListe()
    {
        return this.spielerListe[this.spielerListe.Count - 1];
    }

    /// <summary>
    /// Same linear search as GetSpielerDM, keyed on PuckID, with null when no puck matches.
    /// </summary>
    public Puck_DataModel GetPuckDM(short parID)
    {
        foreach (Puck_DataModel puckDM in this.puckListe)
        {
            if (puckDM.PuckID == parID)
            {
                return puckDM;
            }
        }

        return null;
    }
    /// <summary>
    /// Returns true as soon as one of the player's waypoints has an event tied to a puck that
    /// reports being used by more than one player, and false otherwise, including when the player
    /// has no waypoints. The player ID must exist, because the result of GetSpielerDM is
    /// dereferenced directly.
    /// </summary>
    public bool HatSpielerEventsMitAnderenSpielern(short parSpielerID)
    {
        foreach (SpielerWegpunkt wegpunkt in GetSpielerDM(parSpielerID).SpielerWegpunkte)
        {
            // A BeteiligtePuckID of -1 means no puck. The && stops before GetPuckDM for that
            // value, so -1 is never looked up. Any other ID must belong to an existing puck, or
            // the null lookup result is dereferenced.
            if (wegpunkt.SpielerEvent.BeteiligtePuckID != -1 && GetPuckDM(wegpunkt.SpielerEvent.BeteiligtePuckID).WirdVonMehrerernSpielernVerwendet())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if any animation of the puck has a player ID other than -1 on its first or
    /// second waypoint. It returns false when the puck has no animations. The puck ID must exist,
    /// since GetPuckDM's result is dereferenced directly.
    /// </summary>
    public bool HatPuckEventsMitSpielern(short parPuckID)
    {
        foreach (PuckAnimation puckAnimation in GetPuckDM(parPuckID).PuckAnimationen)
        {
            // Only the first two waypoints are checked. Each animation needs at least two, or the
            // index throws.
            if (puckAnimation.Wegpunkte[0].BeteiligterSpielerID != -1 || puckAnimation.Wegpunkte[1].BeteiligterSpielerID != -1)
            {
                return true;
            }
        }

        return false;
    }

    // Function to check if there are too many of the given object type
    public bool AreThereTooManyObjectsOf(string parType)
    {
        // Each known type string maps to a cap, and the answer becomes true once the list has
        // reached it, because the test is Count < cap. For players the cap is 60: with 59 players
        // the result is false, and with 60 it is true. Keys are matched exactly, including case
        // and spaces.
        switch (parType) {
        case "player":
            if  (this.spielerListe.Count < 60) {
                return false;
            } else {
                return true;
            }
        case "puck":
            if  (this.puckListe.Count < 100) {
                return false;
            } else {
                return true;
            }
        case "goal":
            if  (this.goalListe.Count < 30) {
                return false;
            } else {
                return true;
            }
        case "tiny goal":
            if  (this.goalTinyListe.Count < 30) {
                return false;
            } else {
                return true;
            }
        case "cone":
            if  (this.coneListe.Count < 100) {
                return false;
            } else {
                return true;
            }
        case "stick":
            if  (this.stickListe.Count < 60) {
                return false;
            } else {
                return true;
            }
        case "rink divider":
            if  (this.rinkDivListe.Count < 60) {
                return false;
            } else {
                return true;
            }
        case "tire":
            if  (this.tireListe.Count < 100) {
                return false;
            } else {
                return true;
            }
        case "cart tire":
            if  (this.tireCartListe.Count < 100) {
                return false;
            } else {
                return true;
            }
        case "line":
            if  (this.linieListe.Count < 40) {
                return false;
            } else {
                return true;
            }
        case "square":
            if  (this.squareListe.Count < 40) {
                return false;
            } else {
                return true;
            }
        case "circle":
            if  (this.circleListe.Count < 40) {
                return false;
            } else {
                return true;
            }
        case "text":
            if  (this.textListe.Count < 50) {
                return false;
            } else {
                return true;
            }
        // An unrecognised type string prints a console message and leaves the switch, then returns
        // false below, so it is never reported as too many.
        default:
        System.Console.WriteLine("Achtung dieser Parameter wurde noch nicht definiert!");
        break;
        }
        return false;
    }

    /// <summary>
    /// Counters fall behind their lists when elements are put in without AddNew, for example
    /// through the list setters. This method raises every counter below its list's Count up to that
    /// Count and logs the old value. Counters already at or above Count are left alone, so none is
    /// ever lowered. Only Count is compared, not the IDs stored in the elements: 3 sticks with a
    /// counter of 1 end at 3, even if one of the sticks carries ID 5.
    /// </summary>
    public void CheckAndFixNaechsteIDs()
    {
        if (this.naechsteSpielerID < spielerListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteSpielerID currently at: " + naechsteSpielerID.ToString() + " but count is at: " + spielerListe.Count.ToString());
            // The cast is needed because Count is an int while the counters are short.
            this.naechsteSpielerID = (short)spielerListe.Count;
        }
        if (this.naechstePuckID < puckListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechstePuckID currently at: " + naechstePuckID.ToString() + " but count is at: " + puckListe.Count.ToString());
            this.naechstePuckID = (short)puckListe.Count;
        }
        if (this.naechsteConeID < coneListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteConeID currently at: " + naechsteConeID.ToString() + " but count is at: " + coneListe.Count.ToString());
            this.naechsteConeID = (short)coneListe.Count;
        }
        if (this.naechsteTireID < tireListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteTireID currently at: " + naechsteTireID.ToString() + " but count is at: " + tireListe.Count.ToString());
            this.naechsteTireID = (short)tireListe.Count;
        }
        if (this.naechsteTireCartID < tireCartListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteTireCartID currently at: " + naechsteTireCartID.ToString() + " but count is at: " + tireCartListe.Count.ToString());
            this.naechsteTireCartID = (short)tireCartListe.Count;
        }
        if (this.naechsteRinkDivID < rinkDivListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteRinkDivID currently at: " + naechsteRinkDivID.ToString() + " but count is at: " + rinkDivListe.Count.ToString());
            this.naechsteRinkDivID = (short)rinkDivListe.Count;
        }
        if (this.naechsteGoalID < goalListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteGoalID currently at: " + naechsteGoalID.ToString() + " but count is at: " + goalListe.Count.ToString());
            this.naechsteGoalID = (short)goalListe.Count;
        }
        if (this.naechsteGoalTinyID < goalTinyListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteGoalTinyID currently at: " + naechsteGoalTinyID.ToString() + " but count is at: " + goalTinyListe.Count.ToString());
            this.naechsteGoalTinyID = (short)goalTinyListe.Count;
        }
        // This branch logs and raises naechsteStickID to the stick count, like the other counters.
        if (this.naechsteStickID < stickListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteStickID currently at: " + naechsteStickID.ToString() + " but count is at: " + stickListe.Count.ToString());
            this.naechsteStickID = (short)stickListe.Count;
        }
        if (this.naechsteLinieID < linieListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteLinieID currently at: " + naechsteLinieID.ToString() + " but count is at: " + linieListe.Count.ToString());
            this.naechsteLinieID = (short)linieListe.Count;
        }
        if (this.naechsteSquareID < squareListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteSquareID currently at: " + naechsteSquareID.ToString() + " but count is at: " + squareListe.Count.ToString());
            this.naechsteSquareID = (short)squareListe.Count;
        }
        if (this.naechsteCircleID < circleListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteCircleID currently at: " + naechsteCircleID.ToString() + " but count is at: " + circleListe.Count.ToString());
            this.naechsteCircleID = (short)circleListe.Count;
        }
        if (this.naechsteTextID < textListe.Count)
        {
            UnityEngine.Debug.Log("Fix naechsteTextID currently at: " + naechsteTextID.ToString() + " but count is at: " + textListe.Count.ToString());
            this.naechsteTextID = (short)textListe.Count;
        }
    }

    // Getter und Setter
#region
    public List<Spieler_DataModel> SpielerListe { get => spielerListe; set => spielerListe = value; }
    /// <summary>
    /// These list properties hand out the live lists. Adding through them skips the counter
    /// increment that AddNew performs, and the setters replace a list wholesale without touching
    /// its counter; CheckAndFixNaechsteIDs can bring the counters back up afterwards.
    /// </summary>
    public List<Puck_DataModel> PuckListe { get => puckListe; set => puckListe = value; }
    public List<Cone_DataModel> ConeListe { get => coneListe; set => coneListe = value; }
    public List<Tire_DataModel> TireListe { get => tireListe; set => tireListe = value; }
    public List<TireCart_DataModel> TireCartListe { get => tireCartListe; set => tireCartListe = value; }
    public List<RinkDiv_DataModel> RinkDivListe { get => rinkDivListe; set => rinkDivListe = value; }
    public List<Goal_DataModel> GoalListe { get => goalListe; set => goalListe = value; }
    public List<GoalTiny_DataModel> GoalTinyListe { get => goalTinyListe; set => goalTinyListe = value; }
    public List<Stick_DataModel> StickListe { get => stickListe; set => stickListe = value; }
    public List<StraightLine_DataModel> LinieListe { get => linieListe; set => linieListe = value; }
    public List<Square_DataModel> SquareListe { get => squareListe; set => squareListe = value; }
    public List<Circle_DataModel> CircleListe { get => circleListe; set => circleListe = value; }
    public List<DrawText_DataModel> TextListe { get => textListe; set => textListe = value; }
    /// <summary>
    /// Setting a counter here bypasses the AddNew increment. CloneMe uses these setters to carry
    /// the counters over to its copy.
    /// </summary>
    public short NaechsteSpielerID { get => naechsteSpielerID; set => naechsteSpielerID = value; }
    public short NaechstePuckID { get => naechstePuckID; set => naechstePuckID = value; }
    public short NaechsteConeID { get => naechsteConeID; set => naechsteConeID = value; }
    public short NaechsteTireID { get => naechsteTireID; set => naechsteTireID = value; }
    public short NaechsteTireCartID { get => naechsteTireCartID; set => naechsteTireCartID = value; }
    public short NaechsteRinkDivID { get => naechsteRinkDivID; set => naechsteRinkDivID = value; }
    public short NaechsteGoalID { get => naechsteGoalID; set => naechsteGoalID = value; }
    public short NaechsteGoalTinyID { get => naechsteGoalTinyID; set => naechsteGoalTinyID = value; }
    public short NaechsteStickID { get => naechsteStickID; set => naechsteStickID = value; }
    /// <summary>
    /// The property is named NaechsteLineID although it wraps the field naechsteLinieID.
    /// </summary>
    public short NaechsteLineID { get => naechsteLinieID; set => naechsteLinieID = value; }
    public short NaechsteSquareID { get => naechsteSquareID; set => naechsteSquareID = value; }
    public short NaechsteCircleID { get => naechsteCircleID; set => naechsteCircleID = value; }
    public short NaechsteTextID { get => naechsteTextID; set => naechsteTextID = value; }
    public short Version { get => version; set => version = value; }
    /// <summary>
    /// Stored and returned as given, with no copy and no check.
    /// </summary>
    public CameraSetting CamSetting { get => camSetting; set => camSetting = value; }
#endregion
}
