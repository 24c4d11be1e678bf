/*
 * A Unity singleton that runs the play-animation control panel. It turns press, release and select
 * events from its buttons into colour changes on child objects and into calls on the camera,
 * field, animation and audio singletons. Every child is looked up by a path string, mostly built
 * from CreatorGUI.Instance.GetGuiModePath(). Several modal states (picking a player for a first or
 * third person view, picking players for paths, recording an audio comment) share one pattern.
 * Entering a state narrows the usable buttons through Enable_Buttons and shows a highlighted help
 * text. Leaving it restores the normal button set through Enable_Buttons and the plain help text
 * through SetHelpText.
 */
using UnityEngine;

/// <summary>
/// activeCam holds the current perspective as 1 to 4: 1 is the tactic camera, 2 the tribune camera,
/// and 3 and 4 the player cameras reached through the 1st and 3rd buttons. SwitchToCam turns off
/// whatever activeCam names before turning on the new one, so the stored value must always match
/// the camera that is really on. Its start value of 1 assumes the tactic camera is on when the
/// scene starts. stadiumOn starts true, and guiVisible starts true.
/// </summary>
public class PlayAnimationGUI : Singleton<PlayAnimationGUI>
{
    //Aktuell aktive Perspektive
    private int activeCam = 1;
    //Stadion ein/aus
    private bool stadiumOn = true;
    //Perspektiven
    private bool selectFirstPersonOn;
    /// <summary>
    /// selectFirstPersonOn and selectThirdPersonOn are true while the panel waits for a player to
    /// be picked for that view. Perspective_Cancel_Select clears them, and so does
    /// InitGUIToDefault. SwitchToCam clears one of them when it leaves perspective 3 or 4.
    /// </summary>
    private bool selectThirdPersonOn;
    //UI-Ausblenden
    private bool guiVisible = true;
    //GUI_Background
    public GameObject GUI_Background;

    //Mikro Anzeige ein/aus
    private bool micOn = false;

    //References

    private SpielfeldLogik spielfeldScript;
    /// <summary>
    /// Both camera references are filled once in Awake. SwitchToCam and the stadium toggle use them
    /// without null checks, so these singletons must already exist when Awake runs.
    /// </summary>
    private TaktikKamera tacticCam;
    private TribuneKamera tribuneCam;

    /// <summary>
    /// Caches the field logic and both camera singletons once, so later button handlers do not look
    /// them up again.
    /// </summary>
    void Awake()
    {
        spielfeldScript = SpielfeldLogik.Instance;

        tribuneCam = TribuneKamera.Instance;
        tacticCam = TaktikKamera.Instance;
    }

    /// <summary>
    /// Brings the panel back to a known start: no pending player selection, stadium shown, tactic
    /// camera on, path button white and the plain help text. On mobile it also brings back a hidden
    /// GUI.
    /// </summary>
    public void InitGUIToDefault()
    {
        // Only the local flags are cleared here. The button enable states come from the
        // Enable_Buttons call inside SwitchToCam(1) below.
        selectFirstPersonOn = false;
        selectThirdPersonOn = false;
        // Forcing stadiumOn to false and then calling the toggle always ends with the stadium
        // shown. For example: false goes into the else branch of Details_Stadium_Select,
        // showStadiumAndAllChildren(true) sees false != true and enables the renderers, and
        // stadiumOn becomes true.
        stadiumOn = false;
        Details_Stadium_Select();
        // Turns off the camera stored in activeCam, turns on the tactic camera and applies the
        // tactic button layout. In that layout the stadium button is disabled.
        SwitchToCam(1);

        // Puts the path label back to its inactive colour, whatever path state was showing before.
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);

        // Only the mobile version re-shows a hidden GUI here. showGUI itself still does nothing
        // outside the PLAYER and MOBILE_PLAYER creator states.
        if (CreatorControl.Instance.MobileVersion)
        {
            if (!guiVisible)
            {
                showGUI(true);
            }

            // The help text key differs by platform. false selects the plain, not highlighted,
            // style in SetHelpText.
            SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
        }
        else
        {
            SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Play"), false);
        }
    }
    /////////////////////////////////
    //Details
    /////////////////////////////////
    //Stadium
    public void Details_Stadium_Down()
    {
        // Press feedback shows the inverse of the button's resting colour. The resting colour is
        // black when the stadium is on and white when it is off, so pressing shows white when on
        // and black when off. Mobile colours a sprite and desktop colours a text mesh.
        if (stadiumOn)
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }
        }
        else
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }
        }
    }
    /// <summary>
    /// On release the colour that matches the current stadium state comes back: black when the
    /// stadium is on, white when it is off.
    /// </summary>
    public void Details_Stadium_Up()
    {
        if (stadiumOn)
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }
        }
        else
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }
        }
    }
    /// <summary>
    /// Toggles the stadium. Each branch sets renderer visibility, the flag, the button colour, the
    /// ice planes and the corner nets.
    /// </summary>
    public void Details_Stadium_Select()
    {
        if (stadiumOn)
        {
            // This must run before stadiumOn changes. showStadiumAndAllChildren compares stadiumOn
            // with the requested visibility and only prints a message when they are equal.
            showStadiumAndAllChildren(false);
            stadiumOn = false;

            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }

            // With the stadium hidden, the planes around the ice are shown at the low height of
            // 0.02.
            schwarzeEbenUmDasEis(true, false);
            // The corner nets are reset to match the stadium state, false here and true in the
            // other branch.
            tribuneCam.ResetCornerNets(false);
        }
        else
        {
            // stadiumOn is still false at this point, so the renderer walk in
            // showStadiumAndAllChildren goes ahead.
            showStadiumAndAllChildren(true);
            stadiumOn = true;

            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }

            // With the stadium shown, the planes around the ice are hidden but still set to the
            // low height.
            schwarzeEbenUmDasEis(false, false);
            tribuneCam.ResetCornerNets(true);
        }
    }
    //Path
    public void Details_Path_Down()
    {
        // The path button counts as active when any notation is shown or when the animation logic
        // is in the player-for-paths selection state. Pressing shows white when active and black
        // when inactive.
        if (spielfeldScript.AnyNotationOn() || (PlayAnimationLogic.Instance.GetPlayAnimationState() == PlayAnimationState.SELECT_PLAYER_FOR_PATHS))
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }
        }
        else
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }
        }

    }
    /// <summary>
    /// Release picks one of three colours: black when notations are on, red while players for paths
    /// are being picked, and white otherwise.
    /// </summary>
    public void Details_Path_Up()
    {
        // Visible notations take priority over the selection state, so the button shows black even
        // if the selection state is also set.
        if (spielfeldScript.AnyNotationOn())
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }
        }
        else
        {
            // Neither notations nor selection, so the plain inactive colour is used.
            if (PlayAnimationLogic.Instance.GetPlayAnimationState() != PlayAnimationState.SELECT_PLAYER_FOR_PATHS)
            {
                if (CreatorControl.Instance.MobileVersion)
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
                }
                else
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
                }
            }
            else
            {
                // Red marks the pending selection, the same colour Details_Path_Select sets when
                // it enters that mode.
                if (CreatorControl.Instance.MobileVersion)
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.RED);
                }
                else
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
                }
            }
        }
    }
    /// <summary>
    /// Works as a toggle. When notations are shown or selection is pending, it clears all icons and
    /// notations and returns to normal play. Otherwise it enters the mode in which players are
    /// picked for paths.
    /// </summary>
    public void Details_Path_Select()
    {
        if (spielfeldScript.AnyNotationOn() || (PlayAnimationLogic.Instance.GetPlayAnimationState() == PlayAnimationState.SELECT_PLAYER_FOR_PATHS))
        {
            // Hides every icon and notation, so after this AnyNotationOn is expected to be false.
            // Details_Path_Up then shows white.
            spielfeldScript.AlleIconsUndNotationenEinblenden(false);

            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
                SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
                SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Play"), false);
            }

            // The normal play layout: every regular button is enabled, and the three cancel or
            // done objects (details done, perspective cancel, recorder cancel) are hidden.
            Enable_Buttons(true, true, true, true, true, true, true, true, false, false, false, true, true);

            // Resets the Done label in case it was left in its red pressed colour.
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/DONE/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);

            // This call and the one in the other branch move the animation logic in or out of the
            // player-for-paths state that the path handlers test.
            PlayAnimationLogic.Instance.SetSeletctPlayerPathsStatus(false);
        }
        else
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.RED);
                SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Select_Path"), true);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
                SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Select_Path"), true);
            }

            // During path selection only the path button (to leave the mode) and the Done object
            // are available. The perspectives, stadium, playbar, mute and hide are all blocked.
            Enable_Buttons(false, true, false, false, false, false, false, false, true, false, false, false, false);

            // From now on Details_Path_Down, Details_Path_Up and CancelAllSelectDialogs treat path
            // selection as active.
            PlayAnimationLogic.Instance.SetSeletctPlayerPathsStatus(true);
        }
    }
    //Back
    public void Details_Done_Down()
    {
        // The Done label turns red while it is pressed, and Details_Done_Up turns it back to
        // white.
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/DONE/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
    }
    public void Details_Done_Up()
    {
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/DONE/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
    }
    /// <summary>
    /// Ends path selection through the Done button. Unlike the active branch of
    /// Details_Path_Select, it leaves the notations that were already placed visible.
    /// </summary>
    public void Details_Done_Select()
    {
        // Resets the pressed colour of the Done label before the panel goes back to normal.
        Details_Done_Up();

        if (CreatorControl.Instance.MobileVersion)
        {
            // The path button colour follows the notations: black if any are still shown, white
            // otherwise.
            if (spielfeldScript.AnyNotationOn())
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }

            SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
        }
        else
        {
            if (spielfeldScript.AnyNotationOn())
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }

            SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Play"), false);
        }
        // Restores the normal button layout, which also hides the Done object. It then leaves the
        // player-for-paths state.
        Enable_Buttons(true, true, true, true, true, true, true, true, false, false, false, true, true);
        PlayAnimationLogic.Instance.SetSeletctPlayerPathsStatus(false);
    }
    /////////////////////////////////
    //Tactic / Tribune
    /////////////////////////////////
    public void Perspective_Tactic_Down()
    {
        // The tactic button only gives press feedback when it is not the active perspective. The
        // active button keeps the black colour that SwitchToCam gave it.
        if (activeCam != 1)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TACTIC/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
        }
    }
    public void Perspective_Tactic_Up()
    {
        if (activeCam != 1)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TACTIC/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
        }
    }
    /// <summary>
    /// Selecting the camera that is already active does nothing, so SwitchToCam never turns the
    /// active camera off and on again from here.
    /// </summary>
    public void Perspective_Tactic_Select()
    {
        if (activeCam != 1)
        {
            // SwitchToCam turns off the current camera, whichever of the four it is.
            SwitchToCam(1);
        }

    }
    /// <summary>
    /// Works like the tactic handlers but is tied to perspective 2.
    /// </summary>
    public void Perspective_Tribune_Down()
    {
        if (activeCam != 2)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TRIBUNE/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
        }
    }
    public void Perspective_Tribune_Up()
    {
        if (activeCam != 2)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TRIBUNE/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
        }
    }
    public void Perspective_Tribune_Select()
    {
        if (activeCam != 2)
        {
            SwitchToCam(2);
        }

    }
    /// <summary>
    /// Press feedback for the 1st button while perspective 3 is not active. Mobile colours a sprite
    /// and desktop colours a text mesh.
    /// </summary>
    public void Perspective_1st_Down()
    {
        if (activeCam != 3)
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }
        }
    }
    public void Perspective_1st_Up()
    {
        if (activeCam != 3)
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }
        }
    }
    /// <summary>
    /// Handles three cases. From perspective 4 it switches straight to perspective 3 for the
    /// already selected player. From perspective 1 or 2 the first press starts picking a player and
    /// a second press cancels the pick.
    /// </summary>
    public void Perspective_1st_Select()
    {
        if (activeCam != 3)
        {
            // Perspective 4 already has a selected player, so no new pick is needed. The selected
            // player's script gets its first person camera turned on.
            if (activeCam == 4)//Kamera zurück, Kopf Perspektive wechseln
            {
                // SwitchToCam(3) only turns off the old camera and sets up the GUI. The camera for
                // case 3 is turned on by the FirstPersonCamOn call on the next line.
                SwitchToCam(3);
                PlayAnimationLogic.Instance.GetSelectedSpielerScript().FirstPersonCamOn(true);
            }
            else
            {
                // The flag makes the button work as a toggle between starting and cancelling the
                // player pick.
                if (!selectFirstPersonOn)
                {
                    if (CreatorControl.Instance.MobileVersion)
                    {
                        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.RED);
                        SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Select_1st"), true);
                    }
                    else
                    {
                        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
                        SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Select_1st"), true);
                    }

                    // The first two arguments are the same for both cameras. Only the third
                    // argument differs: true when coming from the tactic camera (1) and false when
                    // coming from the tribune camera (2).
                    if (activeCam == 1)
                    {
                        // The second argument is true here for the first person view. The 3rd
                        // handler passes false in the same position.
                        PlayAnimationLogic.Instance.SetPlayerToSelect(true, true, true);
                    }
                    else if (activeCam == 2)
                    {
                        PlayAnimationLogic.Instance.SetPlayerToSelect(true, true, false);
                    }

                    // While picking, only the 1st button (to cancel by pressing it again) and the
                    // perspective Cancel object stay usable.
                    Enable_Buttons(false, false, false, false, true, false, false, false, false, true, false, false, false);

                    selectFirstPersonOn = true;
                }
                else
                {
                    // A second press while picking ends the pick through the same path as the
                    // Cancel button.
                    Perspective_Cancel_Select();
                }
            }

        }
    }
    public void Perspective_3rd_Down()
    {
        if (activeCam != 4)
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            }
        }
    }
    public void Perspective_3rd_Up()
    {
        if (activeCam != 4)
        {
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }

        }
    }
    /// <summary>
    /// Mirrors Perspective_1st_Select for perspective 4. From perspective 3 it switches straight
    /// over, and from perspective 1 or 2 it toggles a player pick.
    /// </summary>
    public void Perspective_3rd_Select()
    {
        if (activeCam != 4)
        {
            // Reuses the player already selected for the first person view and turns on that
            // player's third person camera after the GUI switch.
            if (activeCam == 3)//Kamera zurück, Kopf Perspektive wechseln
            {
                SwitchToCam(4);
                PlayAnimationLogic.Instance.GetSelectedSpielerScript().ThirdPersonCamOn(true);
            }
            else
            {
                if (!selectThirdPersonOn)
                {
                    if (CreatorControl.Instance.MobileVersion)
                    {
                        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.RED);
                        SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Select_3rd"), true);
                    }
                    else
                    {
                        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
                        SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Select_3rd"), true);
                    }

                    if (activeCam == 1)
                    {
                        // The second argument is false for the third person pick. The third
                        // argument again tells a start from the tactic camera (true) from a start
                        // from the tribune camera (false).
                        PlayAnimationLogic.Instance.SetPlayerToSelect(true, false, true);
                    }
                    else if (activeCam == 2)
                    {
                        PlayAnimationLogic.Instance.SetPlayerToSelect(true, false, false);
                    }
                    // Only the 3rd button and the perspective Cancel object stay usable during the
                    // pick.
                    Enable_Buttons(false, false, false, false, false, true, false, false, false, true, false, false, false);
                    selectThirdPersonOn = true;
                }
                else
                {
                    Perspective_Cancel_Select();
                }
            }
        }
    }

    /// <summary>
    /// Leaves any pending player pick and any path selection, so the panel returns to normal play.
    /// </summary>
    public void CancelAllSelectDialogs()
    {
        // Perspective_Cancel_Select is only called when a pick is really pending.
        if (selectFirstPersonOn || selectThirdPersonOn)
        {
            Perspective_Cancel_Select();
        }

        // Details_Path_Select is a toggle, so it is only called when path mode is active. There it
        // takes the branch that hides notations and leaves selection, never the branch that starts
        // it.
        if (spielfeldScript.AnyNotationOn() || PlayAnimationLogic.Instance.GetPlayAnimationState() == PlayAnimationState.SELECT_PLAYER_FOR_PATHS)
        {
            Details_Path_Select();
        }
    }

    //Back
    public void Perspective_Cancel_Down()
    {
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/CANCEL/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
    }
    public void Perspective_Cancel_Up()
    {
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/CANCEL/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
    }
    /// <summary>
    /// Ends a pending first or third person pick without changing the camera. It restores the help
    /// text, the player selection state, the normal buttons and the colour of whichever perspective
    /// button was red.
    /// </summary>
    public void Perspective_Cancel_Select()
    {
        // Resets the Cancel label from its red pressed colour first.
        Perspective_Cancel_Up();

        if (CreatorControl.Instance.MobileVersion)
        {
            SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
        }
        else
        {
            SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Play"), false);
        }

        // Passing all false tells the animation logic that no player is being picked any more.
        PlayAnimationLogic.Instance.SetPlayerToSelect(false, false, false);
        // The normal layout also hides the perspective Cancel object again.
        Enable_Buttons(true, true, true, true, true, true, true, true, false, false, false, true, true);
        // At most one of the two flags is expected to be set. Each block clears its own flag and
        // sets its button back to white.
        if (selectFirstPersonOn)
        {
            selectFirstPersonOn = false;
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }
        }
        if (selectThirdPersonOn)
        {
            selectThirdPersonOn = false;
            if (CreatorControl.Instance.MobileVersion)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            }
        }
    }
    /////////////////////////////////
    //Playbar
    /////////////////////////////////
    public void Mute_Select()
    {

        // Toggles the mute flag kept by CreatorGUI. Sprite (1) is shown while unmuted and Sprite
        // (2) while muted.
        if (!CreatorGUI.Instance.GetMuteOn())
        {
            // Going from unmuted to muted: the unmuted icon is swapped for the muted one before
            // the flag is stored.
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (1)").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (2)").GetComponent<SpriteRenderer>().enabled = true;
            CreatorGUI.Instance.SetMuteOn(true);
        }
        else
        {

            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (1)").GetComponent<SpriteRenderer>().enabled = true;
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (2)").GetComponent<SpriteRenderer>().enabled = false;
            CreatorGUI.Instance.SetMuteOn(false);
        }

        // The audio comment volume always follows the flag as it is after the toggle, so the icons
        // and the sound stay in step.
        AudioComment.Instance.SetVolumeMute(CreatorGUI.Instance.GetMuteOn());
    }

    /////////////////////////////////
    //UI-Ausblenden
    /////////////////////////////////
    public void HideUI_Down()
    {
        // Sprite1 always gets press feedback. Sprite2 is only coloured while the GUI is hidden,
        // because HideUI_Select enables its renderer only in that state.
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/HIDE/Sprite1").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);

        // Sprite2's renderer is enabled only while the GUI is hidden, so it is only coloured then.
        if (!guiVisible)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/HIDE/Sprite2").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
        }
    }
    public void HideUI_Up()
    {
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/HIDE/Sprite1").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);

        if (!guiVisible)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/HIDE/Sprite2").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
        }

    }
    /// <summary>
    /// Toggles the panel's visibility and shows Sprite2 only while the GUI is hidden.
    /// </summary>
    public void HideUI_Select()
    {
        HideUI_Up();
        // guiVisible is only changed inside showGUI. Outside the PLAYER and MOBILE_PLAYER creator
        // states showGUI does nothing, but Sprite2 below is still switched.
        if (guiVisible)
        {
            showGUI(false);
            // The extra sprite marks the hidden state on the hide button, and the else branch
            // hides it again.
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/HIDE/Sprite2").GetComponent<SpriteRenderer>().enabled = true;
        }
        else
        {
            showGUI(true);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/HIDE/Sprite2").GetComponent<SpriteRenderer>().enabled = false;
        }
    }
    /// <summary>
    /// Toggles visibility like HideUI_Select but leaves the hide button's sprites and colours
    /// unchanged.
    /// </summary>
    public void Hide_Gui_ExternalFuntion()
    {
        if (guiVisible)
        {
            showGUI(false);
        }
        else
        {
            showGUI(true);
        }
    }
    /////////////////////////////////
    //AudioComment
    /////////////////////////////////
    //Mic ein/aus Button
    public void MicOn_Down()
    {
        // The mic button colours are inverted compared with its resting state: black while
        // recording mode is on, white while it is off.
        if (micOn)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
        }
        else
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
        }
    }
    public void MicOn_Up()
    {
        if (micOn)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
        }
        else
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
        }
    }
    public void MicOn_Select()
    {
        // Runs on both branches, before recording mode is entered and before it is left.
        PlayAnimationLogic.Instance.SetzePlayerAufStart();

        // micOn decides the direction. true leaves recording mode and saves, false enters it.
        if (micOn)//Audio Comment Panel ausschalten, Mikrofon Button abschalten
        {
            // The recording is stopped and saved before the GUI returns to the normal layout.
            AudioComment.Instance.StopRecordingAndSave();

            // This is the normal layout except that the last flag, hide, is false. The mobile hide
            // button therefore stays disabled after a recording.
            Enable_Buttons(true, true, true, true, true, true, true, true, false, false, false, true, false);

            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/Mic/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);

            micOn = false;

            if (CreatorControl.Instance.MobileVersion)
            {
                SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
            }
            else
            {
                SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Play"), false);
            }
        }
        else //Mikrofon Button anschalten
        {
            // While recording, only the playbar group and the recorder Cancel object stay usable.
            // The perspectives, stadium, path and mute are blocked.
            Enable_Buttons(false, false, false, false, false, false, true, false, false, false, true, false, false);

            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/MicButton/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/Mic/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);

            micOn = true;

            // Playback is paused before the play button switches to its record-ready icon.
            AudioComment.Instance.PausePlay();

            // The same help key is used on both platforms. It is shown in the highlighted style.
            SetHelpText(LanguageSetter.Instance.GetLocalizator().GetTranslationByKey("Creator_Play_Help_Audio_Rec"), true);

            // SwitchPlayButton hides the other play button icons and colours the timeline marker
            // white for RECORD_READY.
            SwitchPlayButton(PlayButtonMode.RECORD_READY);
        }
    }
    //Cancel
    public void MicCancel_Down()
    {
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/CANCEL/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
    }
    public void MicCancel_Up()
    {
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/CANCEL/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
    }
    /// <summary>
    /// Cancels recording mode. It stops the recording through JustStopRecording and then reuses
    /// MicOn_Select to restore the GUI.
    /// </summary>
    public void MicCancel_Select()
    {
        MicCancel_Up();

        // JustStopRecording runs first. The MicOn_Select call below then also calls
        // StopRecordingAndSave on its leaving branch.
        AudioComment.Instance.JustStopRecording();

        // Forcing micOn to true makes MicOn_Select take its leaving branch, whatever the flag held
        // before.
        micOn = true;
        MicOn_Select();
    }

    ///////////////////////
    // Eigene Funktionen
    /////////////////////// 

    //Programmatisch

    private void showGUI(bool par)
    {
        // Visibility is only changed in the two player creator states. In any other state the
        // method returns without touching objects or guiVisible.
        if (CreatorGUI.Instance.GetCreatorState() == CreatorState.PLAYER || CreatorGUI.Instance.GetCreatorState() == CreatorState.MOBILE_PLAYER)
        {
            // These five objects are shared by both player states, so they are toggled on desktop
            // and on mobile.
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET").gameObject.SetActive(par);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/Area").gameObject.SetActive(par);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton").gameObject.SetActive(par);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine").gameObject.SetActive(par);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MaxTime").gameObject.SetActive(par);


            // Only the desktop player state also toggles the play button, the play time, the
            // tactic view popup, the close button and the scene name.
            if (CreatorGUI.Instance.GetCreatorState() == CreatorState.PLAYER)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton").gameObject.SetActive(par);

                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayTime").gameObject.SetActive(par);

                // These three paths use the fixed NORMAL prefix instead of GetGuiModePath(), so
                // they always point into the NORMAL tree.
                transform.Find("NORMAL/DRILL/TAC_VIEWS").gameObject.SetActive(par);
                transform.Find("NORMAL/DRILL/CRE_CLOSE").gameObject.SetActive(par);
                transform.Find("NORMAL/DRILL/PLAY_ANIMATION/SceneName").gameObject.SetActive(par);
            }
            // The flag is only updated together with the objects, so it reflects what showGUI last
            // applied.
            guiVisible = par;
        }
    }
    /// <summary>
    /// Shows exactly one play button icon for the given mode. It first hides every icon, then
    /// enables the icon for the mode.
    /// </summary>
    public void SwitchPlayButton(PlayButtonMode par)
    {
        // The plain Sprite is the play icon, which only the PLAY case turns on again.
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Sprite").GetComponent<SpriteRenderer>().enabled = false;

        // On mobile the Record and Stop renderers are not touched by this reset. They are only
        // switched on by the RECORD_READY and RECORDING cases.
        if (!CreatorControl.Instance.MobileVersion)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Record").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Stop").GetComponent<SpriteRenderer>().enabled = false;
        }

        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Pause/Sprite").GetComponent<SpriteRenderer>().enabled = false;
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Pause/Sprite1").GetComponent<SpriteRenderer>().enabled = false;

        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Rewind/Sprite").GetComponent<SpriteRenderer>().enabled = false;
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Rewind/Sprite1").GetComponent<SpriteRenderer>().enabled = false;

        // RECORD_READY and PLAY also recolour the timeline's TimePassedButton sprite, white for
        // record-ready and black for play. The other modes leave that colour as it was.
        switch (par)
        {
            case PlayButtonMode.RECORD_READY:

                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Record").GetComponent<SpriteRenderer>().enabled = true;
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine/TimePassedButton/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);

                break;
            case PlayButtonMode.REWIND:

                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Rewind/Sprite").GetComponent<SpriteRenderer>().enabled = true;
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Rewind/Sprite1").GetComponent<SpriteRenderer>().enabled = true;

                break;
            case PlayButtonMode.PAUSE:

                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Pause/Sprite").GetComponent<SpriteRenderer>().enabled = true;
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Pause/Sprite1").GetComponent<SpriteRenderer>().enabled = true;
                break;
            case PlayButtonMode.PLAY:

                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Sprite").GetComponent<SpriteRenderer>().enabled = true;
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine/TimePassedButton/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);

                break;
            case PlayButtonMode.RECORDING:

                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton/Stop").GetComponent<SpriteRenderer>().enabled = true;
                break;

            // Any mode without a case only prints a message, which leaves all play button icons
            // hidden.
            default:
                print("Achtung dieser buttonmodus muss noch definiert werden!");
                break;
        }
    }
    /// <summary>
    /// Switches perspective in three steps. It turns off the camera named by the old activeCam,
    /// resets all four perspective buttons to white, then stores camNr and sets up the new
    /// perspective. It also switches the audio comment panel in the PLAY_ANIMATION creator state.
    /// Values outside 1 to 4 reach the default branches, which only log a message.
    /// </summary>
    public void SwitchToCam(int camNr)
    {
        //Alte Kamera ausschalten
        switch (activeCam)
        {
            // Case 1 and case 2 turn off their scene camera. Cases 3 and 4 turn off the cameras of
            // all players and clear the matching pick flag.
            case 1:
                tacticCam.SetOn(false);
                break;

            case 2:
                tribuneCam.SetOn(false);
                break;

            case 3:
                // Every player's first person camera is turned off, not just the selected one.
                spielfeldScript.DisableAlleSpielerCams();
                selectFirstPersonOn = false;
                break;

            case 4:
                spielfeldScript.DisableAlleSpielerAussenCams();
                selectThirdPersonOn = false;
                break;
            default:
                Debug.Log("Achtung dies darf nicht vorkommen");
                break;
        }

        //Buttons in jedem Mode einfärben
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TACTIC/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TRIBUNE/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);

        if (CreatorControl.Instance.MobileVersion)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.WHITE);
        }
        else
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
        }

        //Neuen Button einfärben
        activeCam = camNr;
        // Cases 1 and 2 turn their camera on here. Cases 3 and 4 leave that to the caller, as
        // Perspective_1st_Select and Perspective_3rd_Select do through the selected player's
        // script.
        switch (activeCam)
        {
            case 1:
                // On mobile the tactic camera is also put into its landscape view setting.
                tacticCam.SetOn(true);

                if (CreatorControl.Instance.MobileVersion)
                {
                    tacticCam.SetView(CameraSetting.MOBILE_LANDSCAPE);
                }
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TACTIC/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);

                // The tactic view always shows the planes around the ice and raises them to 0.2,
                // whatever the stadium state.
                schwarzeEbenUmDasEis(true, true);

                // The stadium flag is false here, and Enable_Buttons also forces the stadium
                // button off while activeCam is 1.
                Enable_Buttons(false, true, true, true, true, true, true, true, false, false, false, true, true);
                GUI_Background.GetComponent<Renderer>().enabled = true;
                CreatorGUI.Instance.SetLogoFlipRotation_AccordingToCurrentCamSetting();
                break;

            case 2:
                tribuneCam.SetOn(true);
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TRIBUNE/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);

                // Outside the tactic view the planes stay at the low height and are only visible
                // when the stadium is hidden.
                schwarzeEbenUmDasEis(!stadiumOn, false);

                Enable_Buttons(true, true, true, true, true, true, true, true, false, false, false, true, true);
                GUI_Background.GetComponent<Renderer>().enabled = false;
                CreatorGUI.Instance.SetLogoFlipRotation(true);
                break;

            // The player views use the same layout as the tribune, except that the path button is
            // disabled.
            case 3:
                if (CreatorControl.Instance.MobileVersion)
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
                }
                else
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
                }

                schwarzeEbenUmDasEis(!stadiumOn, false);

                // The second flag, path, is false. Paths cannot be chosen from inside a player
                // view.
                Enable_Buttons(true, false, true, true, true, true, true, true, false, false, false, true, true);
                GUI_Background.GetComponent<Renderer>().enabled = false;
                CreatorGUI.Instance.SetLogoFlipRotation(true);
                break;

            case 4:
                if (CreatorControl.Instance.MobileVersion)
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Sprite").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
                }
                else
                {
                    transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
                }

                schwarzeEbenUmDasEis(!stadiumOn, false);

                Enable_Buttons(true, false, true, true, true, true, true, true, false, false, false, true, true);
                GUI_Background.GetComponent<Renderer>().enabled = false;
                CreatorGUI.Instance.SetLogoFlipRotation(true);
                break;
            default:
                Debug.Log("Achtung dies darf nicht vorkommen");
                break;
        }

        //Audio Comment Anzeige je nach Perspektive
        if (CreatorGUI.Instance.GetCreatorState() == CreatorState.PLAY_ANIMATION)
        {
            // The audio comment panel is only changed when the audio recorder is on, and only in
            // the PLAY_ANIMATION creator state.
            if (CreatorControl.Instance.GetAudioRecorderOn())
            {
                // The panel is shown for the tactic and tribune cameras and hidden for both player
                // views. All cases use the fixed NORMAL path.
                switch (activeCam)
                {
                    case 1:
                        Transform fancyPlane;

                        fancyPlane = transform.Find("NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment");

                        fancyPlane.gameObject.SetActive(true);
                        break;

                    case 2:
                        fancyPlane = transform.Find("NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment");


                        fancyPlane.gameObject.SetActive(true);
                        break;
                    case 3:

                        fancyPlane = transform.Find("NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment");

                        fancyPlane.gameObject.SetActive(false);
                        break;

                    case 4:
                        fancyPlane = transform.Find("NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment");

                        fancyPlane.gameObject.SetActive(false);
                        break;
                    default:
                        Debug.Log("Achtung dies darf nicht vorkommen");
                        break;
                }
            }
        }
    }
    //Sonstiges
    //Entfärbt das Eis und schaltet den Boden drumherum aus
    private void schwarzeEbenUmDasEis(bool parVisible, bool parHoch)
    {
        // Uses a global name lookup, so an object called TaktikViewElemente must exist in the
        // scene or this line throws.
        Transform taktikViewElements = GameObject.Find("TaktikViewElemente").transform;

        Vector3 tempo = new Vector3();
        // GetComponentInChildren<Transform>() returns this object's own Transform. Looping over a
        // Transform yields its direct children, so only the first level is changed.
        foreach (Transform child in taktikViewElements.GetComponentInChildren<Transform>())
        {

            tempo = child.localPosition;
            if (parHoch)
            {
                // Only the local y changes, to 0.2 raised or 0.02 low. Local x and z stay as they
                // were.
                tempo.y = 0.2f;
            }
            else
            {
                tempo.y = 0.02f;
            }
            child.localPosition = tempo;

            // Each direct child needs a Renderer, because the result of GetComponent is used
            // without a null check.
            child.GetComponent<Renderer>().enabled = parVisible;
        }
    }

    //Stadion ein/ausschalten

    private void showStadiumAndAllChildren(bool parVisible)
    {
        // Looks up the object named Konstruktion in the scene by name, then hides or shows every
        // renderer below it.
        Transform konstruktion = GameObject.Find("Konstruktion").transform;

        // Guards against applying the state that stadiumOn already holds. Callers must therefore
        // call this before they update stadiumOn.
        if (stadiumOn != parVisible)
        {
            foreach (Transform child in konstruktion.GetComponentInChildren<Transform>())
            {
                // Objects that have children are only walked into. Their own Renderer, if they
                // have one, is left as it is, and only childless objects with a Renderer are
                // switched.
                if (child.childCount > 0)//Hat childs also >>>>2. Ebene noch checken
                {
                    digDeeperOrSetRenderer(child, parVisible);
                }
                else if (child.GetComponent<Renderer>() != null)
                {

                    child.GetComponent<Renderer>().enabled = parVisible;

                }
            }
        }
        else
        {
            // Reached when the requested visibility equals the current stadiumOn. No renderer
            // changes in that case.
            print("Sollte nicht vorkommen!!!");
        }
    }
    //Durchsucht die Ebenen nach gemeinsamen Eltern und täuscht Löcher im Renderer vor
    private void digDeeperOrSetRenderer(Transform parTr, bool parBool)
    {

        // Walks the direct children of parTr and recurses to any depth. As in
        // showStadiumAndAllChildren, only leaves that have a Renderer are switched.
        foreach (Transform child in parTr.GetComponentInChildren<Transform>())
        {
            // A child with children of its own is never switched itself. Only its descendants
            // without children are.
            if (child.childCount > 0)//Hat childs also >>>>2. Ebene noch checken
            {
                digDeeperOrSetRenderer(child, parBool);
            }
            else if (child.GetComponent<Renderer>() != null)
            {
                child.GetComponent<Renderer>().enabled = parBool;
            }
        }

    }
    /// <summary>
    /// Sets the usable state of every panel control from thirteen flags in a fixed order. Most
    /// flags go to a ButtonActivator. The last three show or hide whole objects instead.
    /// </summary>
    public void Enable_Buttons(bool stadium, bool path, bool tactic, bool tribune, bool first, bool third, bool playbar, bool popup, bool detailsDone, bool perspectiveCancel, bool recorderCancel, bool parMute, bool hide)
    {
        // The stadium button is always disabled in the tactic view, whatever flag the caller
        // passed.
        if (activeCam == 1)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM").GetComponent<ButtonActivator>().Activate(false);
        }
        else
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/STADIUM").GetComponent<ButtonActivator>().Activate(stadium);
        }
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/PATH").GetComponent<ButtonActivator>().Activate(path);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TACTIC").GetComponent<ButtonActivator>().Activate(tactic);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TRIBUNE").GetComponent<ButtonActivator>().Activate(tribune);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST").GetComponent<ButtonActivator>().Activate(first);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD").GetComponent<ButtonActivator>().Activate(third);
        // One playbar flag controls the play time, the timeline, its marker, the play button and
        // the max time. On desktop it also controls the mic button.
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayTime").GetComponent<ButtonActivator>().Activate(playbar);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine").GetComponent<ButtonActivator>().Activate(playbar);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine/TimePassedButton").GetComponent<ButtonActivator>().Activate(playbar);
        // Calls ResetMuteButton with wantToSetMute true. Every layout change therefore also
        // reapplies the current mute state to the mute icons and to AudioComment.
        ResetMuteButton(parMute, true, CreatorGUI.Instance.GetMuteOn());

        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayButton").GetComponent<ButtonActivator>().Activate(playbar);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MaxTime").GetComponent<ButtonActivator>().Activate(playbar);
        // The hide flag only matters on mobile, and the popup flag only on desktop. Each platform
        // ignores the other one's flag.
        if (CreatorControl.Instance.MobileVersion)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/HIDE").GetComponent<ButtonActivator>().Activate(hide);
        }
        else
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/MicButton").GetComponent<ButtonActivator>().Activate(playbar);
            transform.Find("NORMAL/DRILL/TAC_VIEWS").GetComponent<ButtonActivator>().Activate(popup);
        }

        // The Done and both Cancel objects are shown or hidden as whole objects, not just enabled
        // or disabled. The recorder Cancel uses the fixed NORMAL path.
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_DETAILS/DONE").gameObject.SetActive(detailsDone);
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/CANCEL").gameObject.SetActive(perspectiveCancel);
        transform.Find("NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/AudioComment/CANCEL").gameObject.SetActive(recorderCancel);
    }
    /// <summary>
    /// Sets up the mute button according to whether an audio comment record exists. With a record,
    /// the button is enabled or shown half transparent, and it can optionally reapply a mute value.
    /// Without a record, the button is disabled, both icons are hidden and Text (1) is shown.
    /// </summary>
    public void ResetMuteButton(bool activateIt, bool wantToSetMute, bool muteValue)
    {
        // With a record, the Text (1) label is hidden and the icons stay as Mute_Select last set
        // them.
        if (AudioComment.Instance.GetHasARecord())
        {
            //Ausgangswert für System, damit nach Drillwechsel aktuelle Lage wiedergegeben wird und Verhalten von AudioComment beim Umschalten
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton").GetComponent<ButtonActivator>().Activate(activateIt);
            // Text (1) is hidden whenever a record exists and shown only in the branch without a
            // record.
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Text (1)").GetComponent<MeshRenderer>().enabled = false;
            if (activateIt)
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (1)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (2)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
            }
            else
            {
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (1)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
                transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (2)").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
            }

            // Setting the flag to the opposite value and then calling the toggle ends at
            // muteValue, with the icons and the AudioComment volume updated too. For example: with
            // muteValue true, SetMuteOn(false) runs, then Mute_Select sees unmuted, switches to
            // muted and sends true to AudioComment.
            if (wantToSetMute)
            {
                // Both branches prepare the inverse of the wanted value, so the single Mute_Select
                // toggle lands on it.
                if (muteValue)
                {
                    CreatorGUI.Instance.SetMuteOn(false);
                    Mute_Select();
                }
                else
                {
                    CreatorGUI.Instance.SetMuteOn(true);
                    Mute_Select();
                }
            }
        }
        else
        {
            // Without a record the mute control cannot be used, and the Text (1) label is shown in
            // place of the two icons.
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton").GetComponent<ButtonActivator>().Activate(false);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (1)").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Sprite (2)").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MuteButton/Text (1)").GetComponent<MeshRenderer>().enabled = true;
        }
    }

    
    /// <summary>
    /// Sets the help text and one of two colour schemes. The highlighted scheme marks a pending
    /// mode that needs user input. The plain scheme is used during normal play.
    /// </summary>
    public void SetHelpText(string par,bool strongHighlighted)
    {
        transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_HELP/Text").GetComponent<TextMesh>().text = par;
        // Highlighted uses a black area with red title and text. The plain scheme swaps to a red
        // area with a black title and white text.
        if (strongHighlighted)
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_HELP/HELP_Area").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.BLACK);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_HELP/Title").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_HELP/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.RED);
        }
        else
        {
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_HELP/HELP_Area").GetComponent<ColorSetter>().SetUnitySpriteColor(ColorNr.RED);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_HELP/Title").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.BLACK);
            transform.Find(CreatorGUI.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_HELP/Text").GetComponent<ColorSetter>().SetTextMeshColor(ColorNr.WHITE);
        }
    }
    public bool GetStadiumOn()
    {
        return stadiumOn;
    }
    /// <summary>
    /// Returns a value from 1 to 4 as long as SwitchToCam has only been given those values.
    /// </summary>
    public int GetActiveCam()
    {
        return activeCam;
    }
    public bool GetGuiVisible()
    {
        return guiVisible;
    }
    /// <summary>
    /// Only the flag changes. No objects are shown or hidden, so the flag can differ from what is
    /// on screen until showGUI runs again.
    /// </summary>
    public void SetGuiVisible(bool par)
    {
        guiVisible = par;
    }
    public bool GetMicOn()
    {
        return micOn;
    }
}
