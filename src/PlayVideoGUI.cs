/*
 * Drives the creator's video-play screen. It toggles mute, hides and shows the playbar, runs the
 * audio-comment record button and its cancel button, swaps the play button's icons for each
 * PlayButtonMode and sets the help panel text. Every control is reached with transform.Find, with
 * CreatorGUI.GetGuiModePath() put in front, so each lookup depends on the current GUI mode path
 * and on those child names existing. The mute flag lives in CreatorGUI and is passed to
 * VideoCreatorPlayer_AvPro after each toggle, while playbar visibility and microphone state are
 * kept in this class's two fields. The *_Down and *_Up methods only recolour a control, while the
 * *_Select methods change state.
 */
using UnityEngine;

public class PlayVideoGUI : Singleton<PlayVideoGUI>
{
    /// <summary>
    /// Starts true. It is changed by showGUI, which only acts in the two video-player creator
    /// states, and by SetGuiVisible.
    /// </summary>
    bool guiVisible = true;
    /// <summary>
    /// Starts false. It becomes true when MicOnVideo_Select takes its record-ready branch and false
    /// when it takes the other branch. MicCancelVideo_Select forces it true before calling that
    /// method.
    /// </summary>
    bool micOn;

    public void InitGUIToDefault()
    {
        // Only the mobile path brings back a hidden playbar. Both paths reset the help panel to
        // the plain, non-highlighted play hint, each with its own translation key.
        if (Singleton<CreatorControl>.Instance.MobileVersion)
        {
            if (guiVisible == false)
            {
                showGUI(true);
            }

            SetVideoHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
        }
        else
        {
            SetVideoHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Play"), false);
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    //Video Mute Button

    public void MuteVideo_Select()
    {
        // Toggles the mute state. Sprite (1) is shown while sound is on and Sprite (2) while
        // muted, and the CreatorGUI flag is flipped along with them.
        if (Singleton<CreatorGUI>.Instance.GetMuteOn() == false)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (1)").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (2)").GetComponent<SpriteRenderer>().enabled = true;
            Singleton<CreatorGUI>.Instance.SetMuteOn(true);
        }
        else
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (1)").GetComponent<SpriteRenderer>().enabled = true;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (2)").GetComponent<SpriteRenderer>().enabled = false;
            Singleton<CreatorGUI>.Instance.SetMuteOn(false);
        }
        // The player receives the flag after the toggle, so it always matches the sprite now
        // shown. ResetMuteButton depends on this toggle by storing the opposite value first.
        Singleton<VideoCreatorPlayer_AvPro>.Instance.MuteVideo(Singleton<CreatorGUI>.Instance.GetMuteOn());
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    //GUI Ausblendbutton


    public void HideVideoUI_Down()
    {
        // Sprite1 goes to colour 3 on press and back to 1 in HideVideoUI_Up. Sprite2 is recoloured
        // only while the playbar is hidden, because HideVideoUI_Select enables it only when
        // hiding.
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/HIDE/Sprite1").GetComponent<ColorSetter>().SetUnitySpriteColor(3);

        if (guiVisible == false)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/HIDE/Sprite2").GetComponent<ColorSetter>().SetUnitySpriteColor(3);
        }
    }
    public void HideVideoUI_Up()
    {
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/HIDE/Sprite1").GetComponent<ColorSetter>().SetUnitySpriteColor(1);

        if (guiVisible == false)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/HIDE/Sprite2").GetComponent<ColorSetter>().SetUnitySpriteColor(1);
        }
    }
    public void HideVideoUI_Select()
    {
        // Clears the pressed colours before the state changes.
        HideVideoUI_Up();

        // showGUI does nothing outside the two video-player creator states. In any other state
        // guiVisible stays the same, but Sprite2 is still switched here.
        if (guiVisible == true)
        {
            showGUI(false);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/HIDE/Sprite2").GetComponent<SpriteRenderer>().enabled = true;        
        }
        else
        {
            showGUI(true);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/HIDE/Sprite2").GetComponent<SpriteRenderer>().enabled = false;        
        }
    }
    /// <summary>
    /// Makes the same visibility toggle as HideVideoUI_Select but leaves the HIDE button's sprites
    /// and colours untouched.
    /// </summary>
    public void HideVideo_Gui_ExternalFuntion()
    {
        if (guiVisible == true)
        {
            showGUI(false);
        }
        else
        {
            showGUI(true);
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    //Audio Record On/Off Button

    public void MicOnVideo_Down()
    {
        // The press colour is the opposite of the resting colour. The label rests at 1 while micOn
        // is true and at 3 while it is false, as set in MicOnVideo_Select, so pressing swaps the
        // two.
        if (micOn == true)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(3);
        }
        else
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(1);
        }
    }

    public void MicOnVideo_Up()
    {
        // On release the label goes back to the resting colour for the current micOn.
        if (micOn == true)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(1);
        }
        else
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(3);
        }
    }

    public void MicOnVideo_Select()
    {
        // SetzeVideoPlayerAufStart runs before either branch, and the play state is set to START
        // after both. Switching on and switching off therefore end in the same play state.
        Singleton<PlayVideoLogic>.Instance.SetzeVideoPlayerAufStart();

        // Switching off: the recording is stopped and saved, the mic, sprite and label colours
        // return to their resting set, micOn is cleared and the normal play hint for the platform
        // is shown again.
        if (micOn == true)
        {
            Singleton<AudioComment>.Instance.StopRecordingAndSave();
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(3);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/Mic/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(1);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/Text").GetComponent<ColorSetter>().SetTextMeshColor(3);
            micOn = false;

            if (Singleton<CreatorControl>.Instance.MobileVersion)
            {
                SetVideoHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
            }
            else
            {
                SetVideoHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Play"), false);
            }
        }
        else
        {
            // Switching on: the mic controls are highlighted and micOn is set.
            // AudioComment.PausePlay is called, the recording hint is shown highlighted and the
            // play button moves to RECORD_READY.
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(1);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/Mic/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(3);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/Text").GetComponent<ColorSetter>().SetTextMeshColor(1);
            micOn = true;

            Singleton<AudioComment>.Instance.PausePlay();
            SetVideoHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Audio_Rec"), true);
            SwitchVideoPlayButton(PlayButtonMode.RECORD_READY);
        }

        Singleton<PlayVideoLogic>.Instance.SetPlayVideoState(PlayVideoState.START);
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    //Audio Record Cancel Button

    public void MicCancelVideo_Down()
    {
        // The cancel label uses colour 2 while pressed and 3 at rest.
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/CANCEL/Text").GetComponent<ColorSetter>().SetTextMeshColor(2);
    }

    public void MicCancelVideo_Up()
    {
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/CANCEL/Text").GetComponent<ColorSetter>().SetTextMeshColor(3);
    }

    public void MicCancelVideo_Select()
    {
        // Clears the pressed colour before the recording state changes.
        MicCancelVideo_Up();
        Singleton<AudioComment>.Instance.JustStopRecording();
        // Setting micOn to true makes MicOnVideo_Select always take its switch-off branch,
        // whatever the previous state. The mic colours, help text and play state are then reset as
        // they are after a normal stop. That branch also calls StopRecordingAndSave after the
        // JustStopRecording call above.
        micOn = true;
        MicOnVideo_Select();
    }

    ////////////////////////////////////////////////////////////////////////////////////////

    void showGUI(bool par)
    {
        // Acts only in VIDEO_PLAYER or MOBILE_VIDEO_PLAYER. In any other creator state the four
        // playbar children and guiVisible are left as they were.
        if (Singleton<CreatorGUI>.Instance.GetCreatorState() == CreatorState.VIDEO_PLAYER || Singleton<CreatorGUI>.Instance.GetCreatorState() == CreatorState.MOBILE_VIDEO_PLAYER)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/Area").gameObject.SetActive(par);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton").gameObject.SetActive(par);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine").gameObject.SetActive(par);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MaxTime").gameObject.SetActive(par);
            // Inside this method the flag is written only after the objects have changed, so it
            // matches what was applied.
            guiVisible = par;
        }
    }

    public void SwitchVideoPlayButton(PlayButtonMode par)
    {
        // Each call first hides the play-button icons, then the switch enables only those for par.
        // Icons from the previous mode therefore do not stay visible, apart from Record and Stop
        // on mobile, which this method never hides.
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Sprite").GetComponent<SpriteRenderer>().enabled = false;

        // Record and Stop are cleared only on desktop.
        if (Singleton<CreatorControl>.Instance.MobileVersion == false)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Record").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Stop").GetComponent<SpriteRenderer>().enabled = false;
        }

        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Pause/Sprite").GetComponent<SpriteRenderer>().enabled = false;
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Pause/Sprite1").GetComponent<SpriteRenderer>().enabled = false;
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Rewind/Sprite").GetComponent<SpriteRenderer>().enabled = false;
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Rewind/Sprite1").GetComponent<SpriteRenderer>().enabled = false;

        switch (par)
        {
        case PlayButtonMode.RECORD_READY:
            transform.Find(
Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Record").GetComponent<SpriteRenderer>().enabled = true;
            // The TimePassedButton sprite is recoloured to 3 for RECORD_READY and back to 1 for
            // PLAY. REWIND, PAUSE and RECORDING keep whatever colour it already had.
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine/TimePassedButton/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(3);
            break;
        case PlayButtonMode.REWIND:
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Rewind/Sprite").GetComponent<SpriteRenderer>().enabled = true;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Rewind/Sprite1").GetComponent<SpriteRenderer>().enabled = true;
            break;
        case PlayButtonMode.PAUSE:
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Pause/Sprite").GetComponent<SpriteRenderer>().enabled = true;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Pause/Sprite1").GetComponent<SpriteRenderer>().enabled = true;
            break;
        case PlayButtonMode.PLAY:
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Sprite").GetComponent<SpriteRenderer>().enabled = true;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine/TimePassedButton/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(1);
            break;
        case PlayButtonMode.RECORDING:
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton/Stop").GetComponent<SpriteRenderer>().enabled = true;
            break;
        // A mode with no case prints a message, and the icons cleared above stay hidden.
        default:
            print("Achtung dieser buttonmodus muss noch definiert werden!");
            break;
        }
    }

    public void ResetMuteButton(bool activateIt, bool wantToSetMute, bool muteValue)
    {
        // The branch depends on whether the loaded video has audio.
        if (Singleton<VideoCreatorPlayer_AvPro>.Instance.GetHasAudio())
        {
            // Text (1) is hidden whenever there is audio, whatever the activateIt flag says.
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton").GetComponent<ButtonActivator>().Activate(activateIt);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Text (1)").GetComponent<MeshRenderer>().enabled = false;

            // An inactive button shows both icons at half alpha, an active one at full alpha.
            if (activateIt == true)
            {
                transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (1)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
                transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (2)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
            }
            else
            {
                transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (1)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
                transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (2)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
            }

            // MuteVideo_Select toggles, so the opposite of muteValue is stored first. Example:
            // muteValue true leads to SetMuteOn(false); the toggle sees false, shows Sprite (2),
            // stores true and mutes the player. The end state equals muteValue.
            if (wantToSetMute == true)
            {
                if (muteValue == true)
                {
                    Singleton<CreatorGUI>.Instance.SetMuteOn(false);
                    MuteVideo_Select();
                }
                else
                {
                    Singleton<CreatorGUI>.Instance.SetMuteOn(true);
                    MuteVideo_Select();
                }
            }
        }
        else
        {
            // Without audio the button is disabled, both icons are hidden and Text (1) is shown
            // instead. wantToSetMute and muteValue are ignored, and the player's mute is not
            // touched.
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton").GetComponent<ButtonActivator>().Activate(false);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (1)").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Sprite (2)").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MuteButton/Text (1)").GetComponent<MeshRenderer>().enabled = true;
        }
    }

    public void SetVideoHelpText(string par, bool strongHighlighted)
    {
        // The text is replaced first, then the panel colours are set. Highlighted uses area 1,
        // title 2 and text 2; normal uses area 2, title 1 and text 3.
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/SET/PV_HELP/Text").GetComponent<TextMesh>().text = par;

        if (strongHighlighted == true)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/SET/PV_HELP/HELP_Area").GetComponent<ColorSetter>().SetUnitySpriteColor(1);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/SET/PV_HELP/Title").GetComponent<ColorSetter>().SetTextMeshColor(2);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/SET/PV_HELP/Text").GetComponent<ColorSetter>().SetTextMeshColor(2);
        }
        else
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/SET/PV_HELP/HELP_Area").GetComponent<ColorSetter>().SetUnitySpriteColor(2);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/SET/PV_HELP/Title").GetComponent<ColorSetter>().SetTextMeshColor(1);
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/SET/PV_HELP/Text").GetComponent<ColorSetter>().SetTextMeshColor(3);
        }
    }

    /////////////////////////////////////////////////

    public void Enable_Buttons(bool playbar, bool recorderCancel, bool parMute, bool hide)
    {
        //PLAYBAR KOMPONENTEN

        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayButton").GetComponent<ButtonActivator>().Activate(playbar);
        // PlayButton, PlayTime, MaxTime, TimeLine and TimePassedButton all follow the playbar
        // flag.
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/PlayTime").GetComponent<ButtonActivator>().Activate(playbar);
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MaxTime").GetComponent<ButtonActivator>().Activate(playbar);
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine").GetComponent<ButtonActivator>().Activate(playbar);
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine/TimePassedButton").GetComponent<ButtonActivator>().Activate(playbar);

        // Passes the current mute flag back through ResetMuteButton, so the sprites and the player
        // agree with it. parMute only enables or disables the button.
        ResetMuteButton(parMute, true, Singleton<CreatorGUI>.Instance.GetMuteOn());

        // The hide flag is used only on mobile. On desktop the mic button follows playbar instead,
        // and hide has no effect.
        if (Singleton<CreatorControl>.Instance.MobileVersion)
        {
            transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/HIDE").GetComponent<ButtonActivator>().Activate(hide);
        }
        else
        {
            transform.Find (Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/MicButton").GetComponent<ButtonActivator>().Activate(playbar);
        }

        // The cancel button is shown or hidden as a GameObject rather than enabled through
        // ButtonActivator, whatever the platform.
        transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/AudioComment/CANCEL").gameObject.SetActive(recorderCancel);
    }

    public bool GetGuiVisible()
    {
        return guiVisible;
    }

    /// <summary>
    /// Sets the flag without touching any GUI object, so it can differ from what showGUI last
    /// applied. The flag steers the HIDE button colours and the next toggle.
    /// </summary>
    public void SetGuiVisible(bool par)
    {
        guiVisible = par;
    }

    /// <summary>
    /// True after MicOnVideo_Select has taken its record-ready branch and until it takes the other
    /// branch.
    /// </summary>
    public bool GetMicOn()
    {
        return micOn;
    }
}
