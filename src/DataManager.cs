/*
 * Rebuilds the scene from a Spielfeld_DataModel: it makes the model SpielfeldLogik's current one,
 * then spawns one object per list entry through the matching Laden method.
 * LoadVideoSceneFromDataModel spawns only drawn shapes and texts. LoadSceneFromDataModel also
 * spawns equipment, pucks with their animation lines and players with their waypoints, stamps the
 * model with the app's current version and reports whether every puck animation loaded. Every load
 * uses the SpielfeldLogik passed to the constructor, and the local save path is fixed when the
 * object is built.
 */
using System;
using UnityEngine;

public class DataManager 
{
    string localdataPath;

    private SpielfeldLogik spielfeldScript;

    public DataManager(SpielfeldLogik parSpielfedScript)
    {
        // Fixed at construction under Application.dataPath, and only read back through
        // GetLocalDataPath.
        localdataPath = Application.dataPath + "/Creator/SaveFiles";
        spielfeldScript = parSpielfedScript;
    }

    public string GetLocalDataPath()
    {
        return localdataPath;
    }

    /// <summary>
    /// Sets the model before spawning, then loads only lines, squares, circles and texts; any
    /// equipment, pucks and players in the model are not spawned.
    /// </summary>
    public void LoadVideoSceneFromDataModel(Spielfeld_DataModel par)
    {
        spielfeldScript.SetSpielfeldDM(par);

        foreach (StraightLine_DataModel item in par.LinieListe)
        {
            // Lines, squares and circles get their handles set up right after spawning; texts do
            // not.
            spielfeldScript.LinieLaden(item).GetComponent<StraightLine>().ActivateHandle_InitialSetup();
        }
        foreach (Square_DataModel item in par.SquareListe)
        {
            spielfeldScript.SquareLaden(item).GetComponent<Square>().ActivateHandle_InitialSetup();
        }
        foreach (Circle_DataModel item in par.CircleListe)
        {
            spielfeldScript.CircleLaden(item).GetComponent<Circle>().ActivateHandle_InitialSetup();
        }
        foreach (DrawText_DataModel item in par.TextListe)
        {
            spielfeldScript.DrawTextLaden(item).GetComponent<DrawText>();
        }
    }

    /// <summary>
    /// Returns false when any puck animation failed to load, and true otherwise. scalePlayerOn
    /// makes each player icon play its scale-up at the beginning.
    /// </summary>
    public bool LoadSceneFromDataModel(Spielfeld_DataModel par, bool scalePlayerOn)
    {
        spielfeldScript.SetSpielfeldDM(par);
        foreach (StraightLine_DataModel item in par.LinieListe)
        {
            spielfeldScript.LinieLaden(item).GetComponent<StraightLine>().ActivateHandle_InitialSetup();
        }
        foreach (Square_DataModel item in par.SquareListe)
        {
            spielfeldScript.SquareLaden(item).GetComponent<Square>().ActivateHandle_InitialSetup();
        }
        foreach (Circle_DataModel item in par.CircleListe)
        {
            spielfeldScript.CircleLaden(item).GetComponent<Circle>().ActivateHandle_InitialSetup();
        }
        foreach (DrawText_DataModel item in par.TextListe)
        {
            spielfeldScript.DrawTextLaden(item).GetComponent<DrawText>();
        }

        foreach (Goal_DataModel item in par.GoalListe)
        {
            spielfeldScript.GoalLaden(item);
        }
        foreach (GoalTiny_DataModel item in par.GoalTinyListe)
        {
            spielfeldScript.GoalTinyLaden(item);
        }
        foreach (Cone_DataModel item in par.ConeListe)
        {
            spielfeldScript.ConeLaden(item);
        }
        foreach (Tire_DataModel item in par.TireListe)
        {
            spielfeldScript.TireLaden(item);
        }
        foreach (TireCart_DataModel item in par.TireCartListe)
        {
            spielfeldScript.TireCartLaden(item);
        }
        foreach (Stick_DataModel item in par.StickListe)
        {
            spielfeldScript.StickLaden(item);
        }
        foreach (RinkDiv_DataModel item in par.RinkDivListe)
        {
            spielfeldScript.RinkDivLaden(item);
        }
        // Each PuckLinieLaden result is added here. STILL adds nothing and an unknown type adds 1,
        // so any nonzero total makes the method return false.
        int puckSavingCounter = 0;
        foreach (Puck_DataModel item in par.PuckListe)
        {
            Transform ptr = spielfeldScript.PuckLaden(item);
            foreach (PuckAnimation animation in item.PuckAnimationen)
            {
                switch (animation.PuckAnimationType)
                {
                    case PuckAnimationType.PASS: puckSavingCounter += ptr.GetComponent<Puck>().PuckLinieLaden(animation, LinienType.PUCK_PASS);
                        break;
                    case PuckAnimationType.SHOT: puckSavingCounter += ptr.GetComponent<Puck>().PuckLinieLaden(animation, LinienType.PUCK_SHOT);
                        break;
                    case PuckAnimationType.DUMP: puckSavingCounter += ptr.GetComponent<Puck>().PuckLinieLaden(animation, LinienType.PUCK_DUMP_IN);
                        break;
                    case PuckAnimationType.STILL:
                        break;
                    default: puckSavingCounter++;
                        Debug.LogError("error: falsche PuckAnimation!");
                        break;
                }
            }
        }



        // Pucks are already spawned when players load, and each waypoint event passes a puck ID
        // along.
        foreach (Spieler_DataModel item in par.SpielerListe)
        {
            if (par.Version < 3)//for all datamodels with version < 3 it is set at creation to set LookingDirection to LEFT when loaded instead of UP
            {
                if (item.DATAMODEL_FIXEN())//furthermore there are datamodels with faulty LookingDirection
                {
                    Debug.Log("Fix datamodel");
                }
            }
            // Spawns the player at its first waypoint's position and rotation, so every player
            // needs at least one waypoint; an empty list throws on [0].
            Spieler spielerPTR = spielfeldScript.FeldspielerLaden(item, item.SpielerWegpunkte[0].Position, item.SpielerWegpunkte[0].KoerperRotation).GetComponent<Spieler>();
            if (scalePlayerOn)
                spielerPTR.transform.Find("Container").GetComponent<IconScaler>().ScaleUpAtBeginning();
            foreach (SpielerWegpunkt wegpunkt in item.SpielerWegpunkte)
            {
                spielerPTR.GetSpielerAnimation().SpielerWegpunktLaden(wegpunkt.Index, wegpunkt.Position, wegpunkt.Vorwaerts, wegpunkt.SpielerEvent.OnIceEventType, wegpunkt.SpielerEvent.IconIndex, wegpunkt.SpielerEvent.LinienIndex, wegpunkt.SpielerEvent.BeteiligtePuckID);
            }
        }
        Debug.Log("Loaded as version " + par.Version + " completed. Saved as version " + AppLogic.Instance.GetDataModelVersionNumber());
        // The caller's model is stamped with the current version even when false is returned
        // below.
        par.Version = AppLogic.Instance.GetDataModelVersionNumber();

        if (puckSavingCounter > 0) //if pucks do not find players to start on the datamodel is deficient
            return false;
        // Reached only on success, so the next-ID repair is skipped for a model that failed to
        // load.
        par.CheckAndFixNaechsteIDs();
        return true;
    }

}
