using UnityEngine;

/// <summary>
/// The 3D GUI of the tactic board ("GUI" under CREATOR). It switches the board between its modes
/// (CreatorState): shows the GUI groups of the mode under "NORMAL/" or "MOBILE/", turns the mode's
/// logic on and the others off, and sets the tactic camera. Its buttons change mode, the 2D view
/// and close the board. It also keeps the mute state and turns the ice logo to the camera.
/// </summary>
public class CreatorGUI : Singleton<CreatorGUI>
{
    public GameObject Logo;
    public GameObject Sponsoren;

    private CreatorState creatorState = CreatorState.OFF;
    private bool muteOn;
    private Vector3 logoRotation;
    private bool logoRotationGemerkt;

    /// <summary>
    /// The desktop and the mobile edition have their own GUI; this works before Awake, from the
    /// edition CreatorControl is set to.
    /// </summary>
    public string GetGuiModePath()
    {
        return Singleton<CreatorControl>.Instance.MobileVersion ? "MOBILE/" : "NORMAL/";
    }

    public CreatorState GetCreatorState()
    {
        return creatorState;
    }

    public bool GetMuteOn()
    {
        return muteOn;
    }

    public void SetMuteOn(bool par)
    {
        muteOn = par;
    }

    private static bool istZeichnungsModus(CreatorState par)
    {
        return par == CreatorState.OBJECT_CREATOR || par == CreatorState.RECORD_ACTION || par == CreatorState.PLAY_ANIMATION;
    }

    private static bool istAbspielModus(CreatorState par)
    {
        return par == CreatorState.PLAY_ANIMATION || par == CreatorState.PLAYER || par == CreatorState.MOBILE_PLAYER;
    }

    private static bool istVideoAbspielModus(CreatorState par)
    {
        return par == CreatorState.PLAY_VIDEO || par == CreatorState.VIDEO_PLAYER || par == CreatorState.MOBILE_VIDEO_PLAYER;
    }

    private static bool istVideoModus(CreatorState par)
    {
        return par == CreatorState.VIDEO_OBJECTS || par == CreatorState.VIDEO_TIMINGS || istVideoAbspielModus(par);
    }

    /// <summary>
    /// Switches the board to a mode. The editing modes start an editable session, the players
    /// and OFF end it; parNurAnsehen marks a model that may only be viewed, so it is never handed
    /// back for saving. The scene name is shown by the drill player.
    /// </summary>
    public void ActivateCreatorGUI_For(CreatorState parState, string parSceneName, bool parNurAnsehen, CameraSetting parCamSetting)
    {
        CreatorState alterState = creatorState;
        if (istAbspielModus(alterState))
        {
            Singleton<PlayAnimationLogic>.Instance.SetOn(false);
        }
        if (istVideoAbspielModus(alterState))
        {
            Singleton<PlayVideoLogic>.Instance.SetOn(false);
        }
        Singleton<RecordActionLogic>.Instance.SetOn(false);
        Singleton<ObjectCreatorLogic>.Instance.SetOn(false);

        creatorState = parState;
        gruppenZeigen(parState);

        if (parState == CreatorState.OBJECT_CREATOR || parState == CreatorState.VIDEO_OBJECTS)
        {
            Singleton<CreatorControl>.Instance.SetFileCanBeEdited(!parNurAnsehen);
        }
        else if (parState == CreatorState.PLAYER || parState == CreatorState.MOBILE_PLAYER || parState == CreatorState.VIDEO_PLAYER || parState == CreatorState.MOBILE_VIDEO_PLAYER || parState == CreatorState.OFF)
        {
            Singleton<CreatorControl>.Instance.SetFileCanBeEdited(false);
        }

        if (parState == CreatorState.OFF)
        {
            Singleton<TaktikKamera>.Instance.SetOn(false);
            Singleton<TribuneKamera>.Instance.SetOn(false);
            Singleton<AspectRatioController>.Instance.SetOn(false);
            if (istVideoModus(alterState))
            {
                Singleton<VideoCreatorPlayer_AvPro>.Instance.VideoPlayerReset();
            }
            return;
        }

        Singleton<TaktikKamera>.Instance.SetOn(true);
        Singleton<TaktikKamera>.Instance.SetView(parCamSetting);
        SetLogoFlipRotation_AccordingToCurrentCamSetting();
        Singleton<AspectRatioController>.Instance.SetOn(true);
        Singleton<AspectRatioController>.Instance.InitGUIsizeAndTaktikCamToScreenRatio();

        SpielfeldLogik spielfeld = Singleton<SpielfeldLogik>.Instance;
        if (istAbspielModus(parState))
        {
            Transform sceneName = transform.Find(GetGuiModePath() + "DRILL/PLAY_ANIMATION/SceneName");
            if (sceneName != null)
            {
                sceneName.GetComponent<TextMesh>().text = parSceneName;
            }
            Singleton<PlayAnimationLogic>.Instance.SetOn(true);
        }
        else if (istVideoAbspielModus(parState))
        {
            Singleton<PlayVideoLogic>.Instance.SetOn(true);
        }
        else
        {
            // Editing shows every player at the end of its path with its notation.
            spielfeld.AlleSpielerBackToEditorState();
            spielfeld.AlleIconsUndNotationenEinblenden(true);
            if (parState == CreatorState.RECORD_ACTION || parState == CreatorState.VIDEO_TIMINGS)
            {
                Singleton<RecordActionLogic>.Instance.SetOn(true);
            }
            else
            {
                Singleton<ObjectCreatorLogic>.Instance.SetOn(true);
            }
        }
    }

    /// <summary>
    /// Shows the GUI groups of the mode and hides the others. The mobile GUI has only the player
    /// groups, so groups that do not exist are passed over.
    /// </summary>
    private void gruppenZeigen(CreatorState par)
    {
        gruppeZeigen("NORMAL", !Singleton<CreatorControl>.Instance.MobileVersion && par != CreatorState.OFF);
        gruppeZeigen("MOBILE", Singleton<CreatorControl>.Instance.MobileVersion && par != CreatorState.OFF);
        string modus = GetGuiModePath();
        gruppeZeigen(modus + "DRILL", istZeichnungsModus(par) || par == CreatorState.PLAYER || par == CreatorState.MOBILE_PLAYER);
        gruppeZeigen(modus + "DRILL/OBJECT_CREATOR", par == CreatorState.OBJECT_CREATOR);
        gruppeZeigen(modus + "DRILL/RECORD_ACTION", par == CreatorState.RECORD_ACTION);
        gruppeZeigen(modus + "DRILL/PLAY_ANIMATION", istAbspielModus(par));
        gruppeZeigen(modus + "DRILL/MODES", istZeichnungsModus(par));
        gruppeZeigen(modus + "VIDEO", istVideoModus(par));
        gruppeZeigen(modus + "VIDEO/VIDEO_OBJECTS", par == CreatorState.VIDEO_OBJECTS);
        gruppeZeigen(modus + "VIDEO/VIDEO_TIMINGS", par == CreatorState.VIDEO_TIMINGS);
        gruppeZeigen(modus + "VIDEO/PLAY_VIDEO", istVideoAbspielModus(par));
        gruppeZeigen(modus + "VIDEO/MODES", par == CreatorState.VIDEO_OBJECTS || par == CreatorState.VIDEO_TIMINGS || par == CreatorState.PLAY_VIDEO);
    }

    private void gruppeZeigen(string parPfad, bool parSichtbar)
    {
        Transform gruppe = transform.Find(parPfad);
        if (gruppe != null)
        {
            gruppe.gameObject.SetActive(parSichtbar);
        }
    }

    /// <summary>
    /// Changes to another mode of the open drill or video, keeping its 2D view.
    /// </summary>
    public void ModusWechseln(CreatorState par)
    {
        CameraSetting ansicht = istVideoModus(par) ? CameraSetting.VIDEO_CREATOR : Singleton<SpielfeldLogik>.Instance.GetSpielfeldDM().CamSetting;
        ActivateCreatorGUI_For(par, "", false, ansicht);
    }

    public void Mode_ObjectCreator_Select()
    {
        ModusWechseln(CreatorState.OBJECT_CREATOR);
    }

    public void Mode_RecordAction_Select()
    {
        ModusWechseln(CreatorState.RECORD_ACTION);
    }

    public void Mode_PlayAnimation_Select()
    {
        ModusWechseln(CreatorState.PLAY_ANIMATION);
    }

    public void Mode_VideoObjects_Select()
    {
        ModusWechseln(CreatorState.VIDEO_OBJECTS);
    }

    public void Mode_VideoTimings_Select()
    {
        ModusWechseln(CreatorState.VIDEO_TIMINGS);
    }

    public void Mode_PlayVideo_Select()
    {
        ModusWechseln(CreatorState.PLAY_VIDEO);
    }

    /// <summary>
    /// The 2D view buttons under "NORMAL/DRILL/TAC_VIEWS": the chosen view is kept in the drill.
    /// </summary>
    private void ansichtWaehlen(CameraSetting par)
    {
        Singleton<SpielfeldLogik>.Instance.GetSpielfeldDM().CamSetting = par;
        Singleton<TaktikKamera>.Instance.SetView(par);
        SetLogoFlipRotation_AccordingToCurrentCamSetting();
        Singleton<AspectRatioController>.Instance.InitGUIsizeAndTaktikCamToScreenRatio();
    }

    public void View_Default_Select()
    {
        ansichtWaehlen(CameraSetting.DEFAULT);
    }

    public void View_PeriodDef_Select()
    {
        ansichtWaehlen(CameraSetting.PERIOD_DEF);
    }

    public void View_PeriodNeut_Select()
    {
        ansichtWaehlen(CameraSetting.PERIOD_NEUT);
    }

    public void View_PeriodOff_Select()
    {
        ansichtWaehlen(CameraSetting.PERIOD_OFF);
    }

    public void View_HalfIceDef_Select()
    {
        ansichtWaehlen(CameraSetting.HALF_ICE_DEF);
    }

    public void View_HalfIceOff_Select()
    {
        ansichtWaehlen(CameraSetting.HALF_ICE_OFF);
    }

    /// <summary>
    /// Closes the board. An editable drill is first shown as its picture for the thumbnail: from
    /// the tactic camera, every player at its end with its path, only the drawings kept on exit.
    /// </summary>
    public void Close_Select()
    {
        if (istAbspielModus(creatorState))
        {
            Singleton<PlayAnimationLogic>.Instance.PauseIfPlaying();
            Singleton<PlayAnimationGUI>.Instance.SwitchToCam(1);
        }
        if (istVideoAbspielModus(creatorState))
        {
            Singleton<PlayVideoLogic>.Instance.PauseIfPlaying();
        }
        if (Singleton<CreatorControl>.Instance.GetFileCanBeEdited())
        {
            SpielfeldLogik spielfeld = Singleton<SpielfeldLogik>.Instance;
            spielfeld.AlleSpielerBackToEditorState();
            spielfeld.AlleIconsUndNotationenEinblenden(true);
            spielfeld.DrawingsFuerExitZeigen();
        }
        Singleton<CreatorControl>.Instance.OnExitFunction(creatorState);
    }

    /// <summary>
    /// Turns the ice logo by half a turn, for the cameras that see the ice from the other side.
    /// </summary>
    public void SetLogoFlipRotation(bool par)
    {
        if (!logoRotationGemerkt)
        {
            logoRotation = Logo.transform.localEulerAngles;
            logoRotationGemerkt = true;
        }
        Logo.transform.localEulerAngles = logoRotation + new Vector3(0f, par ? 180f : 0f, 0f);
    }

    /// <summary>
    /// The top views read the logo as laid out; the half-ice and period views look at the ice from
    /// the side and read it turned.
    /// </summary>
    public void SetLogoFlipRotation_AccordingToCurrentCamSetting()
    {
        switch (Singleton<TaktikKamera>.Instance.GetView())
        {
            case CameraSetting.HALF_ICE_DEF:
            case CameraSetting.HALF_ICE_OFF:
            case CameraSetting.PERIOD_DEF:
            case CameraSetting.PERIOD_NEUT:
            case CameraSetting.PERIOD_OFF:
                SetLogoFlipRotation(true);
                break;
            default:
                SetLogoFlipRotation(false);
                break;
        }
    }
}
