/*
 * Drives playback of a video drill. Once switched on, LateUpdate runs a state machine that waits
 * for the video to load, then advances its own play clock by frame time and keeps the drawings,
 * slider and time text in step with it. The play button, keyboard and double tap move it between
 * start, play, pause and end, and a start with the mic on records an audio comment. Slider
 * releases and interaction freezes set the state from outside, and LateUpdate acts on it in a
 * later frame. SetupTimeLineGUIReferences must run before any time is shown, since zeitAnzeigen
 * writes to the references it finds.
 */
using System;
using UnityEngine;

/// <summary>
/// Playback of a video drill: the video plays while the drawings over it appear by their timing
/// and the slider follows. Works like PlayAnimationLogic: LateUpdate runs the current state while
/// on, the GUI switches states. The drill's length is the video's.
/// </summary>
public class PlayVideoLogic : Singleton<PlayVideoLogic>
{
    private bool on;
    /// <summary>
    /// SetOn(true) resets this to LOADING, so every start first waits for the video again.
    /// </summary>
    private PlayVideoState pvStatus = PlayVideoState.LOADING;
    /// <summary>
    /// Holds the state from before a freeze so that SetInterActionFreeze(false) can restore it.
    /// </summary>
    private PlayVideoState vorFreeze;
    /// <summary>
    /// Seconds counted here from Time.deltaTime rather than read back from the video. PLAY clamps
    /// it to maxTime.
    /// </summary>
    private float playTime;
    /// <summary>
    /// Set only when LOADING finds the video ready. It scales slider shares and sets the recording
    /// length.
    /// </summary>
    private float maxTime;
    private TimeLine timeLineScript;
    private TextMesh playTimeText;
    private SpielfeldLogik spielfeldScript;
    private InputHandler inputScript;

    private void Awake()
    {
        spielfeldScript = Singleton<SpielfeldLogik>.Instance;
        inputScript = Singleton<InputHandler>.Instance;
    }

    /// <summary>
    /// The paths depend on the GUI mode, like those of PlayAnimationLogic.
    /// </summary>
    public void SetupTimeLineGUIReferences()
    {
        string pfad = Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/";
        timeLineScript = Singleton<CreatorGUI>.Instance.transform.Find(pfad + "TimeLine").GetComponent<TimeLine>();
        playTimeText = Singleton<CreatorGUI>.Instance.transform.Find(pfad + "PlayTime/Text").GetComponent<TextMesh>();
    }

    /// <summary>
    /// Starting waits until the video is ready; stopping pauses it and, on the desktop, ends a
    /// recording without keeping it.
    /// </summary>
    public void SetOn(bool par)
    {
        Singleton<PlayVideoGUI>.Instance.InitGUIToDefault();
        spielfeldScript.AktiviereAlleDrawings(!par);
        Singleton<VideoCreatorPlayer_AvPro>.Instance.ActivateCam(true);
        if (par)
        {
            playTime = 0f;
            pvStatus = PlayVideoState.LOADING;
        }
        else
        {
            Singleton<VideoCreatorPlayer_AvPro>.Instance.PauseVideoIfNotPaused();
            Singleton<AudioComment>.Instance.PausePlay();
            if (!Singleton<CreatorControl>.Instance.MobileVersion)
            {
                Singleton<PlayVideoGUI>.Instance.MicCancelVideo_Select();
            }
        }
        // The flag is set last, so LateUpdate acts only after the state and GUI above are
        // prepared.
        on = par;
    }

    private void LateUpdate()
    {
        if (!on)
        {
            return;
        }
        switch (pvStatus)
        {
            // Polled every frame until ready. Then the length goes to the playing field and to the
            // max text with one decimal, so 12.34 shows as "12.3", and the rewind moves the state
            // to START.
            case PlayVideoState.LOADING:
                if (Singleton<VideoCreatorPlayer_AvPro>.Instance.IsVideoReady())
                {
                    maxTime = Singleton<VideoCreatorPlayer_AvPro>.Instance.GetMaxTime();
                    spielfeldScript.SetMaxZeit(maxTime);
                    Singleton<CreatorGUI>.Instance.transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "VIDEO/PLAY_VIDEO/PLAYBAR/MaxTime/Text").GetComponent<TextMesh>().text = maxTime.ToString("0.0");
                    SetzeVideoPlayerAufStart();
                }
                break;
            case PlayVideoState.PLAY:
                // A play input while playing goes through PlayButton_Select, which pauses or, with
                // the mic on, rewinds. The break skips this frame's clock advance.
                if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.PLAY || inputScript.GetCurrentTouchEvent() == TouchEvent.DOUBLE_TAP)
                {
                    PlayButton_Select();
                    break;
                }
                // With playTime 9.98, deltaTime 0.033 and maxTime 10, the sum 10.013 is clamped to
                // 10, so the check below hits END exactly.
                playTime = Mathf.Min(playTime + Time.deltaTime, maxTime);
                zeitAnzeigen();
                if (playTime >= maxTime)
                {
                    pvStatus = PlayVideoState.END;
                    Singleton<PlayVideoGUI>.Instance.SwitchVideoPlayButton(PlayButtonMode.REWIND);
                    if (Singleton<PlayVideoGUI>.Instance.GetMicOn())
                    {
                        Singleton<PlayVideoGUI>.Instance.MicOnVideo_Select();
                    }
                }
                break;
            // The idle states share one input handling: play, rewind or hide the GUI. LOADING and
            // INTERACTION_FREEZE have no case here, so input is ignored in them.
            case PlayVideoState.PAUSE:
            case PlayVideoState.START:
            case PlayVideoState.END:
                if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.PLAY || inputScript.GetCurrentTouchEvent() == TouchEvent.DOUBLE_TAP)
                {
                    PlayButton_Select();
                }
                else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.REWIND)
                {
                    SetzeVideoPlayerAufStart();
                }
                else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.HIDE_GUI)
                {
                    Singleton<PlayVideoGUI>.Instance.HideVideo_Gui_ExternalFuntion();
                }
                break;
            // Lasts one frame. It seeks the video to the time the slider set, refreshes the
            // display, then settles in PAUSE with the PLAY button shown.
            case PlayVideoState.SLIDER_MOVE:
                Singleton<VideoCreatorPlayer_AvPro>.Instance.UpdateVideoFrameTo(playTime, maxTime);
                zeitAnzeigen();
                pvStatus = PlayVideoState.PAUSE;
                Singleton<PlayVideoGUI>.Instance.SwitchVideoPlayButton(PlayButtonMode.PLAY);
                break;
        }
    }

    private void zeitAnzeigen()
    {
        spielfeldScript.AlleDrawingsBlendenNachTiming(playTime);
        timeLineScript.UpdateSliderDistanceAufMaxZeit(playTime);
        playTimeText.text = playTime.ToString("0.00");
    }

    /// <summary>
    /// Play, pause and rewind in one button; from the start with the mic on it records the audio
    /// comment over the whole video.
    /// </summary>
    public void PlayButton_Select()
    {
        VideoCreatorPlayer_AvPro video = Singleton<VideoCreatorPlayer_AvPro>.Instance;
        switch (pvStatus)
        {
            // With the mic on, the recording length is rounded up, so a 12.3 s video asks for 13
            // s. Otherwise the stored comment plays from zero.
            case PlayVideoState.START:
                if (Singleton<PlayVideoGUI>.Instance.GetMicOn())
                {
                    Singleton<AudioComment>.Instance.StartRecording(Mathf.CeilToInt(maxTime));
                    Singleton<PlayVideoGUI>.Instance.SwitchVideoPlayButton(PlayButtonMode.RECORDING);
                }
                else
                {
                    Singleton<AudioComment>.Instance.PlayAudioFrom(0f);
                    Singleton<PlayVideoGUI>.Instance.SwitchVideoPlayButton(PlayButtonMode.PAUSE);
                }
                video.PlayVideo();
                pvStatus = PlayVideoState.PLAY;
                break;
            case PlayVideoState.PAUSE:
                Singleton<AudioComment>.Instance.PlayAudioFrom(playTime);
                Singleton<PlayVideoGUI>.Instance.SwitchVideoPlayButton(PlayButtonMode.PAUSE);
                video.PlayVideo();
                pvStatus = PlayVideoState.PLAY;
                break;
            // With the mic on, pressing during playback rewinds to the start instead of pausing.
            case PlayVideoState.PLAY:
                if (Singleton<PlayVideoGUI>.Instance.GetMicOn())
                {
                    SetzeVideoPlayerAufStart();
                    Singleton<PlayVideoGUI>.Instance.MicOnVideo_Select();
                }
                else
                {
                    video.PauseVideoIfNotPaused();
                    Singleton<AudioComment>.Instance.PausePlay();
                    Singleton<PlayVideoGUI>.Instance.SwitchVideoPlayButton(PlayButtonMode.PLAY);
                    pvStatus = PlayVideoState.PAUSE;
                }
                break;
            // END only rewinds; a second press is then needed to start again.
            case PlayVideoState.END:
                SetzeVideoPlayerAufStart();
                break;
        }
    }

    public void PauseIfPlaying()
    {
        // Acts only in PLAY, so with the mic on this rewinds rather than pauses.
        if (pvStatus == PlayVideoState.PLAY)
        {
            PlayButton_Select();
        }
    }

    /// <summary>
    /// Pauses the video, seeks it to frame zero, redraws drawings, slider and text at 0, and leaves
    /// the state in START.
    /// </summary>
    public void SetzeVideoPlayerAufStart()
    {
        playTime = 0f;
        Singleton<VideoCreatorPlayer_AvPro>.Instance.PauseVideoIfNotPaused();
        Singleton<VideoCreatorPlayer_AvPro>.Instance.UpdateVideoFrameTo(0f, maxTime);
        zeitAnzeigen();
        pvStatus = PlayVideoState.START;
        Singleton<PlayVideoGUI>.Instance.SwitchVideoPlayButton(PlayButtonMode.PLAY);
    }

    /// <summary>
    /// Changes only the state, with no video, audio or button update.
    /// </summary>
    public void SetPlayVideoState(PlayVideoState par)
    {
        pvStatus = par;
    }

    public void SetInterActionFreeze(bool par)
    {
        if (par)
        {
            vorFreeze = pvStatus;
            pvStatus = PlayVideoState.INTERACTION_FREEZE;
        }
        else if (pvStatus == PlayVideoState.INTERACTION_FREEZE)
        {
            pvStatus = vorFreeze;
        }
    }

    /// <summary>
    /// The slider was let go at a share of the video; a real move jumps there.
    /// </summary>
    public void Touched_Slider(float parAnteil)
    {
        // Slider moves are ignored while the mic is on.
        if (Singleton<PlayVideoGUI>.Instance.GetMicOn())
        {
            return;
        }
        PauseIfPlaying();
        // With maxTime 20 and share 0.25 the target is 5 s. A change larger than a millisecond
        // hands off to SLIDER_MOVE. Otherwise the state set by PauseIfPlaying is kept.
        float ziel = maxTime * parAnteil;
        if (Math.Abs(ziel - playTime) > 0.001f)
        {
            playTime = ziel;
            pvStatus = PlayVideoState.SLIDER_MOVE;
        }
    }
}
