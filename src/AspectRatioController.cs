/*
 * Fits the interface and the tactics camera to the window's aspect ratio. Update only acts when
 * AppLogic reports no tablet or phone build, and it runs a small state machine. In DEFAULT it
 * watches Screen.width and Screen.height. On a change it pauses playback, disables the camera,
 * shows a resizing popup and moves to RESIZING. Once the size has held for more than 0.3 seconds,
 * it calls InitGUIsizeAndTaktikCamToScreenRatio, which picks tuned ranges by CreatorState,
 * interpolates the GUI x scale and camera zoom, and reports whether the ratio is in range. The
 * ratio and range fields persist between calls, and Update reads them to choose the narrow or wide
 * help popup.
 */
using UnityEngine;
using System.Linq;

public class AspectRatioController : Singleton<AspectRatioController>
{
    /// <summary>
    /// x stays 0 and width stays 1, so the camera rect always spans the full screen width; each
    /// state branch sets y and height before assigning the rect to taktikCam.
    /// </summary>
    private Rect camViewPort = new Rect(0, 0, 1, 0);

    /// <summary>
    /// Default local scale of the screen object: X goes to its local X and Y goes to its local Z,
    /// while local Y is set to 0 whenever it is rescaled.
    /// </summary>
    private Vector2 defaultLeinwandUnitsLocalScale = new Vector2(6f, 3.375f);
    /// <summary>
    /// Width over height of that default scale, about 1.778; a video with a ratio at or below it
    /// keeps the default height, and a wider one keeps the default width.
    /// </summary>
    private float defaultLeinwandRatio = (6f / 3.375f);

    /// <summary>
    /// SetOn does not change this flag, so on tablet or phone builds Update never reacts to window
    /// changes.
    /// </summary>
    private bool on = false; //auf true wird es nur, wenn es nicht der Tablet bzw. iphone Build ist
    /// <summary>
    /// Last seen window size in pixels; DEFAULT compares against it to detect a resize, and
    /// RESIZING refreshes it on every change so the 0.3 second wait restarts.
    /// </summary>
    private int lastWidth;
    private int lastHeight;

    /// <summary>
    /// OFF ignores size changes, DEFAULT watches for one and RESIZING waits for the size to settle;
    /// Start, Update and SetOn set it.
    /// </summary>
    private WindowModeState state;

    private float resizeTimer = 0f; //läuft hoch, solange sich die Fenstergröße nicht ändert -> nach 0.3s wird die Methode 1n mal ausgeführt !

    private Camera taktikCam;
    
    //variablen für die Berechnung
    private float width;
    /// <summary>
    /// width and height are floats so that width / height below is a floating-point division;
    /// dividing the int Screen values directly would truncate, e.g. 1920 / 1080 to 1.
    /// </summary>
    private float height;
    /// <summary>
    /// Set by the state branches that measure the screen; Update reads it after a failed init to
    /// choose between the too narrow and too wide popups.
    /// </summary>
    private float screenRatio;
    private float leinwandRatio;
    /// <summary>
    /// Loaded video width over height, e.g. 1920 by 1080 gives about 1.778.
    /// </summary>
    private float videoRatio;

    //diese min max dinger sind reine Messwerte bzw. Berechnungen anhand von Screenshots, die von den Screen Ratios gemacht worden sind
    //sind dimensionslos, da sie mit Rect gearbeitet haben.

    #region MinimumValuesOfStuffByScreenRatioMeasurement
    private float minimumScreenRatio;

    /// <summary>
    /// Per state, each group forms one end of a linear map from screen ratio to GUI x scale and
    /// camera zoom; every init call that reaches a measuring branch rewrites them.
    /// </summary>
    private float minimumGUIScale;
    private float minimumCamZoom;

    /// <summary>
    /// The border values are the break point of the two-segment maps in the creator and player
    /// states; the border zoom equals the maximum zoom, so the zoom stays flat above the break.
    /// </summary>
    private float borderTouchScreenRatio;
    private float borderTouchGUIScale;
    private float borderTouchCamZoom;
    #endregion

    #region MaximumValuesOfStuffByScreenRatioMeasurement
    private float maximumScreenRatio;

    private float maximumGUIScale;
    private float maximumCamZoom;
    #endregion

    Transform leinwandTransform;
    /// <summary>
    /// Used for wide videos, where the zoom is leinwandX * height / width / 2, which is 30 divided
    /// by the video ratio.
    /// </summary>
    const float leinwandX = 60f;
    const float leinwandY = (90f / 16 * 9) / 2;
    /// <summary>
    /// True when the video is at most as wide as the default ratio and the screen object was
    /// narrowed in X; it decides which zoom formula follows.
    /// </summary>
    bool leinwandSchmaler = false;

    /// <summary>
    /// Scratch result of the latest linear interpolation: the amount added to the lower end value
    /// of the range.
    /// </summary>
    private float dreiSatz;
    // Use this for initialization
    void Start()
    {
        // Only non-mobile builds record the start size and arm the resize watch; on mobile, on
        // stays false and Update does nothing.
        if (Singleton<AppLogic>.Instance.GetTabletOrPhoneBuild()== true)
            on = false;
        else 
        {
            lastWidth = Screen.width;
            lastHeight = Screen.height;
            state = WindowModeState.DEFAULT;
            on = true;
        }
        // Both children are looked up below this object's transform, and the init method uses both
        // directly, so a missing one is reported here.
        taktikCam = transform.Find("Kameras/TaktikCam").GetComponent<Camera>();
        leinwandTransform = transform.Find("Spielfeld/Leinwand");
        if (taktikCam == null || leinwandTransform == null)
        {
            Debug.LogError("Initialization not good!");
        }
    }

    //Hierbei soll man man drauf achten, dass die Graphik, die gerade geladen ist, auch sichtbar ist.
    //Wenn es einzelne Probleme gibt, müssen die betreffenden Komponenten immer getestet werden
    //Ausnahme: wenn es sehr viele Komponenten sind, soll man erst einmal überprüfen was bereits an Bildern geladen worden ist
    //Hierbei ist aber auch kritisch anzumerken, dass das dieser State nur getestet werden kann wenn 
    //man tatsächlich das Game resizen kann und das geht nur mit Windows
    void Update()
    {
        if (on == true)
        {
            switch (state)
            {
                case WindowModeState.OFF: 
                    break;
                case WindowModeState.DEFAULT: 

                    //changing from DEFAULT to RESIZING:
                    if ((Screen.width != lastWidth) || (Screen.height != lastHeight))
                    {
                        // Playback is paused and the camera disabled for the whole resize; only a
                        // successful init below switches the camera back on.
                        Singleton<PlayAnimationLogic>.Instance.PauseIfPlaying();
                        Singleton<PlayVideoLogic>.Instance.PauseIfPlaying();
                        taktikCam.enabled = false;
                        // The new size becomes the baseline for RESIZING, and any further change
                        // resets the timer there.
                        lastWidth = Screen.width;
                        lastHeight = Screen.height;
                        Singleton<PopUpLayer>.Instance.SetOn(true, PopupState.RESIZING_WINDOW, Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_GUI_AspectRatio_ReConf"));
                        state = WindowModeState.RESIZING;
                    }

                    break;                        
                case WindowModeState.RESIZING: 
                    
                    //changing from RESIZING to DEFAULT:
                    if (Screen.width == lastWidth && Screen.height == lastHeight)
                    {
                        // The timer only grows on frames with an unchanged size; at 60 frames per
                        // second the init runs after roughly 19 steady frames.
                        resizeTimer += Time.deltaTime;
                        if (resizeTimer > 0.3f) //Art Timer -> nachdem die eingestellte Zeit überstiegen wird, soll erst die Methode aufgeführt werden
                        {
                            // The timer is cleared before the init, so the next resize starts a
                            // fresh wait.
                            resizeTimer = 0f;
                            if (InitGUIsizeAndTaktikCamToScreenRatio())
                            {
                                // The camera is re-enabled only when the animation GUI reports
                                // camera 1 as active; otherwise it stays off after the resize.
                                if (Singleton<PlayAnimationGUI>.Instance.GetActiveCam() == 1)
                                    taktikCam.enabled = true;
                                Singleton<PopUpLayer>.Instance.SetOn(false, PopupState.OFF, "");
                            }
                            else
                            {
                                // screenRatio and minimumScreenRatio hold what the failed init
                                // stored; below the minimum counts as too narrow, and anything
                                // else, including above the maximum, counts as too wide. For a
                                // state with no branch, values from an earlier call decide.
                                if (screenRatio < minimumScreenRatio)
                                    Singleton<PopUpLayer>.Instance.SetOn(true, PopupState.RESIZE_HELP_NARROW, Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_GUI_AspectRatio_TooNarrow"));
                                else
                                    Singleton<PopUpLayer>.Instance.SetOn(true, PopupState.RESIZE_HELP_WIDE, Singleton<LanguageSetter>.Instance.GetLocalizator().GetTranslationByKey("Creator_GUI_AspectRatio_TooWide"));
                            }
                            // DEFAULT is set on both outcomes; after a failure nothing here
                            // re-enables the camera, and a later resize must succeed to do so.
                            state = WindowModeState.DEFAULT;
                        }
                    }
                    else
                    {
                        // Any change while resizing restarts the wait and moves the baseline, so
                        // the init runs only after the size has stopped changing for 0.3 seconds.
                        resizeTimer = 0f;
                        lastWidth = Screen.width;
                        lastHeight = Screen.height;
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Returns true when the screen ratio lies strictly inside the range tuned for the current
    /// CreatorState, or unconditionally for the video editing states; it returns false for
    /// out-of-range ratios and unknown states. Every named state branch rebuilds its timeline
    /// bounds whatever the outcome, after any scaling.
    /// </summary>
    public bool InitGUIsizeAndTaktikCamToScreenRatio()
    {
        bool success = false;
        CreatorState creatorState = Singleton<CreatorGUI>.Instance.GetCreatorState();
        switch (creatorState)        
        {
            #region ANFANG MOBILE
            case CreatorState.MOBILE_PLAYER:

                // The mobile player draws the camera over the full screen height, set before the
                // ratio check so it applies even when the ratio is rejected.
                camViewPort.y = 0;
                camViewPort.height = 1;
                taktikCam.rect = camViewPort;

                width = Screen.width;
                height = Screen.height;
                // On Android and iPhone players the ratio is height over width, elsewhere width
                // over height, so a portrait phone still yields a value above 1.
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    screenRatio = height / width;
                else
                    screenRatio = width / height;

                minimumGUIScale = 1.09f;
                maximumGUIScale = 1.63f;
                minimumScreenRatio = 1.45f;
                maximumScreenRatio = 2.2f;

                // The bounds are exclusive: a ratio of exactly 1.45 or 2.2 fails.
                if (screenRatio > minimumScreenRatio && screenRatio < maximumScreenRatio)
                {
                    // Linear map from ratio 1.45 to 2.2 onto GUI x scale 1.09 to 1.63; e.g. ratio
                    // 1.825 gives 0.54 * 0.375 / 0.75 = 0.27, so the scale is 1.36.
                    dreiSatz = (maximumGUIScale - minimumGUIScale) * ((screenRatio - minimumScreenRatio) / (maximumScreenRatio - minimumScreenRatio));
                    // Only the x axis of the CreatorGUI scale follows the ratio; y and z are reset
                    // to 1.
                    Singleton<CreatorGUI>.Instance.transform.localScale = new Vector3(minimumGUIScale + dreiSatz, 1, 1); 
                  
                    success = true;
                }
                else
                {
                    Debug.LogWarning("Mobile: Achtung dieser Ratio wurde noch nicht berücksichtigt! -> " + screenRatio);
                }
                // The timeline bounds are rebuilt after the GUI scale is set, and also when the
                // ratio was rejected.
                transform.Find("GUI/MOBILE/DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine").GetComponent<TimeLine>().InitializeTimeLineBounds();

                break;
                #endregion ENDE MOBILE

            #region ANFANG MOBILE
            case CreatorState.MOBILE_VIDEO_PLAYER:

                width = Screen.width;
                height = Screen.height;
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    screenRatio = height / width;
                else
                    screenRatio = width / height;

                // von den Randwerten von links und rechts (ganz schmal/ganz breit)
                maximumScreenRatio = 2.1f;
                maximumGUIScale = 1.588f;
                maximumCamZoom = 16.9f;


                borderTouchScreenRatio = 1.78f;
                borderTouchGUIScale = 1.35f;
                borderTouchCamZoom = maximumCamZoom;

                minimumScreenRatio = 1.196f;
                minimumGUIScale = 0.9f;
                minimumCamZoom = 25f;

                if (screenRatio > minimumScreenRatio && screenRatio < maximumScreenRatio)
                {
                    // A single linear map over the whole range, 1.196 to 2.1 onto 0.9 to 1.588; a
                    // 16:9 screen (1.778) gives 0.761 * 0.582 ≈ 0.443, so the scale is about
                    // 1.343.
                    dreiSatz = ((maximumGUIScale - minimumGUIScale) / (maximumScreenRatio - minimumScreenRatio)) * (screenRatio - minimumScreenRatio);
                    Singleton<CreatorGUI>.Instance.transform.localScale = new Vector3(minimumGUIScale + dreiSatz, 1, 1);
                    

                    camViewPort.y = 0;
                    camViewPort.height = 1;
                    taktikCam.rect = camViewPort;

                    // Without a ready video, the screen object and camera zoom keep their previous
                    // values, yet the ratio still counts as success.
                    if (Singleton<VideoCreatorPlayer_AvPro>.Instance.IsVideoReady())
                    {
                        print(Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution());
                        // A portrait video is only logged; the same formulas below still apply to
                        // it.
                        if (Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y > Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x)
                        {
                            print("sollte gedreht werden");
                        }
                        // Width over height, e.g. a 4:3 video gives 1.333.
                        videoRatio = Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y;

                        //aktuell muss die Leinwand trotzdem wieder size 0 haben da es sonst mit der kleineren Leinwand probleme zwischen ang und aus gibt
                        leinwandTransform.localScale = new Vector3(defaultLeinwandUnitsLocalScale.x, 0f, defaultLeinwandUnitsLocalScale.y);

                        //wenn die Ratio des leinwandTransforms > ist als die, die beim Video bestimmt worden ist, dann ist der Scale Y bestimmend
                        //wenn die Ratio des leinwandTransforms < ist als die, die vom Video , dann ist der Scale X bestimmend
                        if (defaultLeinwandRatio  >= videoRatio)
                        {
                            // For a video no wider than the default, the Z scale stays 3.375 and X
                            // becomes videoRatio * 3.375, e.g. 4.5 for 4:3; leinwandRatio then
                            // equals videoRatio.
                            float changeLeinwandY = Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y * defaultLeinwandUnitsLocalScale.y;
                            leinwandTransform.localScale = new Vector3(changeLeinwandY, 0f, defaultLeinwandUnitsLocalScale.y);
                            leinwandRatio = changeLeinwandY / defaultLeinwandUnitsLocalScale.y;

                            leinwandSchmaler = true;
                        }
                        else {
                            // For a wider video, X stays 6 and Z becomes 6 / videoRatio, e.g.
                            // about 2.571 for a 2.333 video; leinwandRatio again equals
                            // videoRatio.
                            float changeLeinwandX = defaultLeinwandUnitsLocalScale.x * Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x;
                            leinwandTransform.localScale = new Vector3(defaultLeinwandUnitsLocalScale.x, 0f, changeLeinwandX);
                            leinwandRatio = (defaultLeinwandUnitsLocalScale.x / changeLeinwandX);

                            leinwandSchmaler = false;
                        }

                        //ObjektRatio (leinwandRatio) bestimmt die Cam
                        if (leinwandSchmaler == true)
                        {
                            // On a screen at least as wide as the screen object, the half height
                            // is fixed at 16.875, which equals leinwandX * 3.375 / 6 / 2.
                            if (screenRatio >= leinwandRatio)
                            {
                                taktikCam.orthographicSize = 16.875f; //orthogrpahicSize entspricht nur Half Y! 
                            }
                            else
                            {
                                // On a narrower screen the half height grows by leinwandRatio /
                                // screenRatio, e.g. a 4:3 video on a 1.25 screen gives 16.875 *
                                // 1.0667 = 18.0.
                                float dreiSatzLeinwandRatio = (leinwandRatio / screenRatio); // je größer screenRatio umso mehr wird reingepasst, also muss die Size auch geringer werden
                                taktikCam.orthographicSize = 16.875f * dreiSatzLeinwandRatio;
                            }
                        }
                        else
                        {
                            if (screenRatio >= leinwandRatio)
                            {
                                // The half height is 30 / videoRatio, e.g. about 12.86 for a 2.333
                                // video.
                                taktikCam.orthographicSize = leinwandX * Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / 2; //orthogrpahicSize entspricht nur Half Y!
                            }
                            else
                            {
                                float dreiSatzLeinwandRatio = ( leinwandRatio / screenRatio); // je größer screenRatio umso mehr wird reingepasst, also muss die Size auch geringer werden
                                // Multiplying 30 / videoRatio by videoRatio / screenRatio leaves
                                // 30 / screenRatio, so a 16:9 screen gets 16.875 for any wide
                                // video.
                                taktikCam.orthographicSize = leinwandX * Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / 2 * dreiSatzLeinwandRatio; //orthogrpahicSize entspricht nur Half Y!
                            }

                        }
                        
                    }
                    else
                    {
                        print("video not yet ready");
                    }
                    // success is set once the ratio is in range, whether or not the video was
                    // ready.
                    success = true;
                }
                else
                {
                    Debug.LogWarning("Normal Player: Achtung dieser Ratio wurde noch nicht berücksichtigt! -> " + screenRatio);
                }
                // The mobile video timeline is rebuilt on every call in this state, also after a
                // rejected ratio.
                transform.Find("GUI/MOBILE/VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine").GetComponent<TimeLine>().InitializeTimeLineBounds();

                break;
                #endregion ENDE MOBILE


                #region ANFANG CREATOR

            case CreatorState.OBJECT_CREATOR:
            case CreatorState.RECORD_ACTION:
            case CreatorState.PLAY_ANIMATION: //identischer Bedienungsablauf


                width = Screen.width;
                height = Screen.height;
                // The creator states always use width over height, regardless of platform.
                screenRatio = width / height;
                maximumScreenRatio = 2.1f;
                maximumGUIScale = 1.5855f;
                maximumCamZoom = 15.3f;


                borderTouchScreenRatio = 1.325f;
                borderTouchGUIScale = 1f;
                borderTouchCamZoom = maximumCamZoom;

                minimumScreenRatio = 1.196f;
                minimumGUIScale = 0.9f;
                minimumCamZoom = 16.9f;

                if (screenRatio > minimumScreenRatio && screenRatio < maximumScreenRatio)
                {
                    // A two-segment map split at the border ratio 1.325: above it, the GUI scale
                    // rises from 1 to 1.5855 at 2.1 while the zoom stays at 15.3; at or below it,
                    // both values come from the lower segment.
                    if (screenRatio > borderTouchScreenRatio)
                    {
                        // For a 16:9 screen, (0.5855 / 0.775) * (1.778 - 1.325) ≈ 0.342, giving a
                        // scale of about 1.342.
                        dreiSatz = ((maximumGUIScale - borderTouchGUIScale) / (maximumScreenRatio - borderTouchScreenRatio)) * (screenRatio - borderTouchScreenRatio);
                        Singleton<CreatorGUI>.Instance.transform.localScale = new Vector3(borderTouchGUIScale + dreiSatz, 1, 1);
                        taktikCam.orthographicSize = maximumCamZoom;                       
                    }
                    else
                    {
                        // The lower segment runs from 1.196 to 1.325; ratio 1.25 gives 0.9 + (0.1
                        // / 0.129) * 0.054 ≈ 0.942.
                        dreiSatz = ((borderTouchGUIScale - minimumGUIScale)                         /  (borderTouchScreenRatio - minimumScreenRatio)        ) * (screenRatio - minimumScreenRatio);
                        Singleton<CreatorGUI>.Instance.transform.localScale = new Vector3(minimumGUIScale + dreiSatz, 1, 1);
                        // The zoom falls from 16.9 to 15.3 across the same segment because the
                        // border zoom is the smaller value; ratio 1.25 gives 16.9 - 12.4 * 0.054 ≈
                        // 16.23, so narrower windows get a larger orthographic size.
                        dreiSatz = ((borderTouchCamZoom - minimumCamZoom)                           /   (borderTouchScreenRatio - minimumScreenRatio)       ) * (screenRatio - minimumScreenRatio);
                        taktikCam.orthographicSize = minimumCamZoom + dreiSatz;                        
                    }


                    //damit auch mehr vom Spielfeld angezeigt wird
                    switch(Singleton<TaktikKamera>.Instance.GetView())
                    {
                        // The half ice and period views replace the interpolated zoom with a fixed
                        // size, so only the DEFAULT view keeps the ratio-based zoom.
                        case CameraSetting.HALF_ICE_DEF:
                        case CameraSetting.HALF_ICE_OFF:
                            taktikCam.orthographicSize = 15.3f;
                            break;
                        case CameraSetting.PERIOD_DEF:
                        case CameraSetting.PERIOD_NEUT:
                        case CameraSetting.PERIOD_OFF:
                            taktikCam.orthographicSize = 12.0f;
                            break;
                        case CameraSetting.DEFAULT:
                            break;
                        default:
                            print("dazu sollte es eigentlich nie kommen!");
                            break;
                    }
                    
                    // The camera draws only into the band from 0.158 to 0.818 of the screen
                    // height, and this rect is applied only for accepted ratios.
                    camViewPort.y = 0.158f;
                    camViewPort.height = 0.66f;
                    taktikCam.rect = camViewPort;

                    success = true;
                }
                else
                {
                    Debug.LogWarning("Normal Creator: Achtung dieser Ratio wurde noch nicht berücksichtigt! -> " + screenRatio);
                }

                // These four inits run whether or not the ratio was accepted; for accepted ratios
                // they run after the GUI scale has been updated.
                transform.Find("GUI/NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine").GetComponent<TimeLine>().InitializeTimeLineBounds();
                transform.Find("GUI/NORMAL/DRILL/RECORD_ACTION/TIMINGBAR/TimingLine").GetComponent<TimeLine>().InitializeTimeLineBounds();
                transform.Find("GUI/NORMAL/DRILL/RECORD_ACTION/TIMINGBAR/TimingLine/TimePassedButton").GetComponent<TimingCheckLogic>().Init();
                transform.Find("GUI/NORMAL/DRILL/RECORD_ACTION/TIMINGBAR/TimingLine/PreviewIcon").GetComponent<VorschauIcon>().Init();

                break;
        #endregion ENDE CREATOR

            #region ANFANG CREATOR --> PLAYER

            case CreatorState.PLAYER:


                width = Screen.width;
                height = Screen.height;
                screenRatio = width / height;
                maximumScreenRatio = 2.1f;
                maximumGUIScale = 1.5855f;
                maximumCamZoom = 15.3f;

                // The same two-segment scheme as the creator states, with the break at 1.54, a GUI
                // scale of 1.16 at the break and a minimum zoom of 19.5.
                borderTouchScreenRatio = 1.54f;
                borderTouchGUIScale = 1.16f;
                borderTouchCamZoom = maximumCamZoom;

                minimumScreenRatio = 1.196f; 
                minimumGUIScale = 0.9f;
                minimumCamZoom = 19.5f;

                if (screenRatio > minimumScreenRatio && screenRatio < maximumScreenRatio)
                {
                    if (screenRatio > borderTouchScreenRatio)
                    {
                        dreiSatz = ((maximumGUIScale - borderTouchGUIScale) / (maximumScreenRatio - borderTouchScreenRatio)) * (screenRatio - borderTouchScreenRatio);
                        Singleton<CreatorGUI>.Instance.transform.localScale = new Vector3(borderTouchGUIScale + dreiSatz, 1, 1);
                        taktikCam.orthographicSize = maximumCamZoom;
                    }
                    else
                    {
                        // Ratio 1.4 gives a GUI scale of 0.9 + (0.26 / 0.344) * 0.204 ≈ 1.054 and
                        // a zoom of 19.5 - (4.2 / 0.344) * 0.204 ≈ 17.01.
                        dreiSatz = ((borderTouchGUIScale - minimumGUIScale) / (borderTouchScreenRatio - minimumScreenRatio)) * (screenRatio - minimumScreenRatio);
                        Singleton<CreatorGUI>.Instance.transform.localScale = new Vector3(minimumGUIScale + dreiSatz, 1, 1);
                        dreiSatz = ((borderTouchCamZoom - minimumCamZoom) / (borderTouchScreenRatio - minimumScreenRatio)) * (screenRatio - minimumScreenRatio);
                        taktikCam.orthographicSize = minimumCamZoom + dreiSatz;
                    }

                    //damit auch mehr vom Spielfeld angezeigt wird
                    switch (Singleton<TaktikKamera>.Instance.GetView())
                    {
                        case CameraSetting.HALF_ICE_DEF:
                        case CameraSetting.HALF_ICE_OFF:
                            // Half ice uses 15.1 here, where the creator states use 15.3.
                            taktikCam.orthographicSize = 15.1f;
                            break;
                        case CameraSetting.PERIOD_DEF:
                        case CameraSetting.PERIOD_NEUT:
                        case CameraSetting.PERIOD_OFF:
                            taktikCam.orthographicSize = 12.0f;
                            break;
                        case CameraSetting.DEFAULT:
                            break;
                        default:
                            print("dazu sollte es eigentlich nie kommen!");
                            break;
                    }
                    
                    // The player band runs from 0.109 to 0.8646 of the screen height.
                    camViewPort.y = 0.109f;
                    camViewPort.height = 0.7556f;
                    taktikCam.rect = camViewPort;

                    success = true;
                }
                else
                {
                    Debug.LogWarning("Normal Player: Achtung dieser Ratio wurde noch nicht berücksichtigt! -> " + screenRatio);
                }
                transform.Find("GUI/NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine").GetComponent<TimeLine>().InitializeTimeLineBounds();

                break;
        #endregion ENDE CREATOR --> PLAYER

            #region ANFANG NORMAL VIDEO EVERYTHING
            case CreatorState.VIDEO_OBJECTS:
            case CreatorState.VIDEO_TIMINGS:
            case CreatorState.PLAY_VIDEO: //identischer Bedienungsablauf

                // The video editing states only refresh the timelines and report success.
                transform.Find("GUI/NORMAL/VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine").GetComponent<TimeLine>().InitializeTimeLineBounds();
                transform.Find("GUI/NORMAL/VIDEO/VIDEO_TIMINGS/TIMINGBAR/TimingLine").GetComponent<TimeLine>().InitializeTimeLineBounds();

                // Because success is always true here, Update re-enables the camera (when camera 1
                // is active) and closes the popup for any window size; screenRatio is not
                // recomputed.
                success = true;
                break;

            case CreatorState.VIDEO_PLAYER:

                width = Screen.width;
                height = Screen.height;
                // The same calculation as the mobile video player, except the ratio is always
                // width over height and there are no diagnostic prints.
                screenRatio = width / height;
                maximumScreenRatio = 2.1f;
                maximumGUIScale = 1.588f;
                maximumCamZoom = 16.9f;


                borderTouchScreenRatio = 1.78f;
                borderTouchGUIScale = 1.35f;
                borderTouchCamZoom = maximumCamZoom;
               

                minimumScreenRatio = 1.196f;
                minimumGUIScale = 0.9f;
                minimumCamZoom = 25f;

                if (screenRatio > minimumScreenRatio && screenRatio < maximumScreenRatio)
                {
                    dreiSatz = ((maximumGUIScale - minimumGUIScale) / (maximumScreenRatio - minimumScreenRatio)) * (screenRatio - minimumScreenRatio);
                    Singleton<CreatorGUI>.Instance.transform.localScale = new Vector3(minimumGUIScale + dreiSatz, 1, 1);
                    
                    camViewPort.y = 0f;
                    camViewPort.height = 1f;
                    taktikCam.rect = camViewPort;


                    if (Singleton<VideoCreatorPlayer_AvPro>.Instance.IsVideoReady())
                    {
                        videoRatio = Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y;

                        //aktuell muss die Leinwand trotzdem wieder size 0 haben da es sonst mit der kleineren Leinwand probleme zwischen ang und aus gibt
                        leinwandTransform.localScale = new Vector3(defaultLeinwandUnitsLocalScale.x, 0f, defaultLeinwandUnitsLocalScale.y);

                        //wenn die Ratio des leinwandTransforms > ist als die, die beim Video bestimmt worden ist, dann ist der Scale Y bestimmend
                        //wenn die Ratio des leinwandTransforms < ist als die, die vom Video , dann ist der Scale X bestimmend
                        if (defaultLeinwandRatio >= videoRatio)
                        {
                            float changeLeinwandY = Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y * defaultLeinwandUnitsLocalScale.y;
                            leinwandTransform.localScale = new Vector3(changeLeinwandY, 0f, defaultLeinwandUnitsLocalScale.y);
                            leinwandRatio = changeLeinwandY / defaultLeinwandUnitsLocalScale.y;

                            leinwandSchmaler = true;
                        }
                        else
                        {
                            float changeLeinwandX = defaultLeinwandUnitsLocalScale.x * Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x;
                            leinwandTransform.localScale = new Vector3(defaultLeinwandUnitsLocalScale.x, 0f, changeLeinwandX);
                            leinwandRatio = (defaultLeinwandUnitsLocalScale.x / changeLeinwandX);

                            leinwandSchmaler = false;

                        }

                        //ObjektRatio (leinwandRatio) bestimmt die Cam
                        if (leinwandSchmaler == true)
                        {
                            if (screenRatio >= leinwandRatio)
                            {
                                taktikCam.orthographicSize = 16.875f; //orthogrpahicSize entspricht nur Half Y! 
                            }
                            else
                            {
                                float dreiSatzLeinwandRatio = (leinwandRatio / screenRatio); // je größer screenRatio umso mehr wird reingepasst, also muss die Size auch geringer werden
                                taktikCam.orthographicSize = 16.875f * dreiSatzLeinwandRatio;
                            }
                        }
                        else
                        {
                            if (screenRatio >= leinwandRatio)
                            {
                                taktikCam.orthographicSize = leinwandX * Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / 2; //orthogrpahicSize entspricht nur Half Y!
                            }
                            else
                            {
                                float dreiSatzLeinwandRatio = (leinwandRatio / screenRatio); // je größer screenRatio umso mehr wird reingepasst, also muss die Size auch geringer werden
                                taktikCam.orthographicSize = leinwandX * Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().y / Singleton<VideoCreatorPlayer_AvPro>.Instance.GetLoadedVideoResolution().x / 2 * dreiSatzLeinwandRatio; //orthogrpahicSize entspricht nur Half Y!
                            }

                        }
                    }
                    else
                    {
                        print("video not yet ready");
                    }

                    success = true;
                }
                else
                {
                    Debug.LogWarning("Normal Player: Achtung dieser Ratio wurde noch nicht berücksichtigt! -> " + screenRatio);
                }

                transform.Find("GUI/NORMAL/VIDEO/PLAY_VIDEO/PLAYBAR/TimeLine").GetComponent<TimeLine>().InitializeTimeLineBounds();

                break;

                #endregion ENDE NORMAL VIDEO EVERYTHING


            // Any other state returns false, so Update picks the help popup from the previously
            // stored ratio values.
            default:
                print(Singleton<CreatorGUI>.Instance.GetCreatorState().ToString() + " -> Hier sollte man nicht hinkommen, da der Aspect Ratio nur in diesen Modis aktiv sein kann");
                break;
        }

        return success;
    }

    /// <summary>
    /// Only switches between OFF and DEFAULT; the on flag set in Start still gates Update.
    /// lastWidth and lastHeight are left untouched, so a size change made while OFF is detected on
    /// the first DEFAULT frame afterwards.
    /// </summary>
    public void SetOn(bool par)
    {
        if (par == true)
            state = WindowModeState.DEFAULT;
        else
            state = WindowModeState.OFF;
    }
}
