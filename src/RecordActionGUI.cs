using UnityEngine;

/// <summary>
/// The buttons of the recording mode under "&lt;mode&gt;/DRILL/RECORD_ACTION/BUTTONS": turn, done, speed,
/// take puck, timing point, pass, shot, dump-in, undo, cancel and OK. Their GUI_TouchReceivers call
/// the RA_*_Select methods, which hand the action to RecordActionLogic.
/// </summary>
public class RecordActionGUI : Singleton<RecordActionGUI>
{
    private Transform knopf(string parName)
    {
        return Singleton<CreatorGUI>.Instance.transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "DRILL/RECORD_ACTION/BUTTONS/" + parName);
    }

    /// <summary>
    /// Enables the buttons for what a player can do now: nothing but done and undo without a
    /// selected player; taking a loose puck nearby without a puck; passing, shooting and dumping
    /// in with one. The turn button shows the skating direction.
    /// </summary>
    public void Enable_Buttons_ByAvailableActions(bool parSelected, bool parHatPuck, bool parVorwaerts, SpeedSetting parSpeed, bool parPuckAufnehmenMoeglich)
    {
        knopf("RA_TURN/Vorwaerts").GetComponent<Renderer>().enabled = parVorwaerts;
        knopf("RA_TURN/Rueckwaerts").GetComponent<Renderer>().enabled = !parVorwaerts;
        bool undo = Singleton<SpielfeldLogik>.Instance.GetAufnahmen().HatAufnahmen();
        if (parSelected)
        {
            Enable_Buttons(true, true, parSpeed, !parHatPuck && parPuckAufnehmenMoeglich, true, parHatPuck, parHatPuck, parHatPuck, true, undo, false, false);
        }
        else
        {
            Enable_Buttons(false, true, parSpeed, false, false, false, false, false, false, undo, false, false);
        }
    }

    /// <summary>
    /// Cancel and OK are shown or hidden; the other buttons are enabled or greyed. The speed
    /// button shows the given speed.
    /// </summary>
    public void Enable_Buttons(bool parDrehen, bool parFertig, SpeedSetting parSpeed, bool parPuckAufnehmen, bool parTiming, bool parPass, bool parSchuss, bool parDumpIn, bool parSpeedWechsel, bool parUndo, bool parCancel, bool parOK)
    {
        knopf("RA_TURN").GetComponent<ButtonActivator>().Activate(parDrehen);
        knopf("RA_DONE").GetComponent<ButtonActivator>().Activate(parFertig);
        knopf("RA_TAKE").GetComponent<ButtonActivator>().Activate(parPuckAufnehmen);
        knopf("RA_TIME").GetComponent<ButtonActivator>().Activate(parTiming);
        knopf("RA_PASS").GetComponent<ButtonActivator>().Activate(parPass);
        knopf("RA_SHOOT").GetComponent<ButtonActivator>().Activate(parSchuss);
        knopf("RA_DUMP").GetComponent<ButtonActivator>().Activate(parDumpIn);
        knopf("RA_SPEED").GetComponent<ButtonActivator>().Activate(parSpeedWechsel);
        knopf("RA_UNDO").GetComponent<ButtonActivator>().Activate(parUndo);
        knopf("RA_CANCEL").gameObject.SetActive(parCancel);
        knopf("RA_OK").gameObject.SetActive(parOK);
        foreach (SpeedSetting speed in new[] { SpeedSetting.SLOW, SpeedSetting.MEDIUM, SpeedSetting.FAST })
        {
            knopf("RA_SPEED/" + speed).GetComponent<Renderer>().enabled = speed == parSpeed;
        }
    }

    public void RA_Turn_Select()
    {
        Singleton<RecordActionLogic>.Instance.Drehen();
    }

    /// <summary>
    /// Recording is done: back to placing objects, or to the drawings of a video.
    /// </summary>
    public void RA_Done_Select()
    {
        CreatorState ziel = Singleton<CreatorGUI>.Instance.GetCreatorState() == CreatorState.VIDEO_TIMINGS ? CreatorState.VIDEO_OBJECTS : CreatorState.OBJECT_CREATOR;
        Singleton<CreatorGUI>.Instance.ModusWechseln(ziel);
    }

    public void RA_Speed_Select()
    {
        Singleton<RecordActionLogic>.Instance.GeschwindigkeitWechseln();
    }

    public void RA_Take_Select()
    {
        Singleton<RecordActionLogic>.Instance.PuckAufnehmen();
    }

    public void RA_Time_Select()
    {
        Singleton<RecordActionLogic>.Instance.Timing();
    }

    public void RA_Pass_Select()
    {
        Singleton<RecordActionLogic>.Instance.PassZielWaehlen();
    }

    public void RA_Shoot_Select()
    {
        Singleton<RecordActionLogic>.Instance.SchussZielWaehlen();
    }

    public void RA_Dump_Select()
    {
        Singleton<RecordActionLogic>.Instance.DumpInStellenWaehlen();
    }

    public void RA_Undo_Select()
    {
        Singleton<RecordActionLogic>.Instance.Rueckgaengig();
    }

    public void RA_Cancel_Select()
    {
        Singleton<RecordActionLogic>.Instance.AuswahlAbbrechen();
    }

    public void RA_OK_Select()
    {
        Singleton<RecordActionLogic>.Instance.AuswahlBestaetigen();
    }
}
