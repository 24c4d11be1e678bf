/*
 * Sets up and switches the interactive drill scene. Awake caches scene references, builds a
 * DataManager over SpielfeldLogik and shows the configured sport's stadium parts; the first Update
 * then runs one test start path or StopCreator, as the inspector flags decide. External callers
 * enter through EditExistingScene, StartPlayer, EditExistingVideo or StartVideoPlayer: each loads
 * a data model through DataManager, stores an exit callback and puts CreatorGUI into a state, and
 * StopCreator tears that down. Logo and sponsor images are applied from encoded image bytes.
 * GetTexture captures the tactic camera's view, crops its empty border and hands the texture to a
 * callback.
 */
using GALLANIX.Localization;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

//global script to control the interactive section
public class CreatorControl : Singleton<CreatorControl>
{
    /// <summary>
    /// When StartWithCreator is on, makes the first Update take the video start path instead of the
    /// drawing creator path.
    /// </summary>
    public bool AndActivateVideoCreator = false;

    /// <summary>
    /// Applied in Awake through SetActivateForSport, and overwritten whenever that method is called
    /// later.
    /// </summary>
    public Sportmode SportSelected;

    /// <summary>
    /// Read once, in the first Update: true runs a test start path, false calls StopCreator.
    /// </summary>
    public bool StartWithCreator = true;
    /// <summary>
    /// Chooses the editing state over the player state in both test start paths; in
    /// testCreatorStart it only matters when MobileVersion is false.
    /// </summary>
    public bool CreatorOverPlayer = true;
    /// <summary>
    /// Also checked by StartPlayer and StartVideoPlayer to choose the mobile GUI states.
    /// </summary>
    public bool MobileVersion = true;

    /// <summary>
    /// Only read by testCreatorStart; testVideoCreatorStart always loads en_US.
    /// </summary>
    public TestingLanguage CreatorTestLanguage;

    DataManager dataManager;
    SpielfeldLogik spielfeldScript;

    LanguageSetter langSetter;

    /// <summary>
    /// Scratch texture for one capture; it is created in cropTexAndCopyToFinalTex and destroyed by
    /// the coroutine that called it.
    /// </summary>
    Texture2D tex;
    /// <summary>
    /// Cropped result of the last capture. Each capture replaces the reference, so a previous
    /// texture is then held only by whoever received it.
    /// </summary>
    Texture2D finalTex;

    /// <summary>
    /// Captured in Awake before any logo is loaded, so each SetLogoOnIce call scales from the
    /// original size rather than compounding earlier resizes.
    /// </summary>
    Vector3 defaultLogoScale;
    bool logoIsWider; //false when smaller height, true when bigger width

    /// <summary>
    /// Nothing in this class changes it, so Start always initialises AudioComment unless this
    /// initial value is edited.
    /// </summary>
    bool audioRecorderOn = true;

    Camera tacticCam;

    /// <summary>
    /// Set at the end of the first Update so the start path runs exactly once.
    /// </summary>
    bool firstUpdate;

    /// <summary>
    /// Each sponsor flag holds the result of the last matching SetSponsor_Code call for its first
    /// transform; it is false until that call is made with data.
    /// </summary>
    private bool sponsor1set;
    private bool sponsor21set;
    private bool sponsor22set;
    private bool sponsor3set;
    private bool sponsor41set;
    private bool sponsor42set;
    private bool sponsor51set;
    private bool sponsor52set;

    private TELTALIA.IHCVApplication _applicationSettings;

    /// <summary>
    /// Only stored and returned here, through SetFileCanBeEdited and GetFileCanBeEdited.
    /// </summary>
    private bool fileCanBeEdited = false;

	private float calculatedLogoRatio = 1f;//this is the width/height ratio between the with and height of the logo. 1f means the witdh eqals the height.
	/// <summary>
	/// SetLogoOnIce stores the shorter side divided by the longer side, so the value never exceeds
	/// 1: a 400x200 logo gives 0.5, and so does a 200x400 one.
	/// </summary>
	public float GetCalculatedLogoRatio () {
		return calculatedLogoRatio;
	}

	/// <summary>
	/// True at start and after a square logo; a null logo leaves it unchanged.
	/// </summary>
	private bool logoIsSquared = true;
	public bool GetLogoIsSquared () {
		return logoIsSquared;
	}

	void Awake()
    {
        defaultLogoScale= CreatorGUI.Instance.Logo.transform.localScale;
        tacticCam= TaktikKamera.Instance.GetComponent<Camera>();
        spielfeldScript = SpielfeldLogik.Instance;
        // spielfeldScript is assigned on the line above so that DataManager receives the live
        // SpielfeldLogik instance rather than null.
        dataManager = new DataManager(spielfeldScript);
        langSetter =this.transform.GetComponent<LanguageSetter>();

        PlayAnimationLogic.Instance.SetupTimeLineGUIReferences();
        PlayVideoLogic.Instance.SetupTimeLineGUIReferences();

        // Applies the inspector's sport so that only its stadium and floor objects are active
        // before the first Update.
        SetActivateForSport(SportSelected);
    }

    private void Start()
    {
        if(audioRecorderOn)
        AudioComment.Instance.Init();
    }

    /// <summary>
    /// Builds a fresh data model with two goals mirrored across the centre, at x = -26.69 facing
    /// -90 and at x = 26.69 facing 90. Each goal takes NaechsteGoalID, read just before it is
    /// added, and is both added to the model and spawned by GoalLaden.
    /// </summary>
    public void InitDefaultCreatorStart()
    {
        spielfeldScript.NewDatamodel();
        Goal_DataModel goalData = new Goal_DataModel(spielfeldScript.GetSpielfeldDM().NaechsteGoalID, -26.69f, 0f, -90f);
        spielfeldScript.GetSpielfeldDM().AddNewGoal(goalData);
        spielfeldScript.GoalLaden(goalData);
        goalData = new Goal_DataModel(spielfeldScript.GetSpielfeldDM().NaechsteGoalID, 26.69f, 0f, 90f);
        spielfeldScript.GetSpielfeldDM().AddNewGoal(goalData);
        spielfeldScript.GoalLaden(goalData);
    }

    /// <summary>
    /// Only resets the data model; unlike InitDefaultCreatorStart it adds no goals.
    /// </summary>
    public void InitDefaultVideoCreatorDM()
    {
        spielfeldScript.NewDatamodel();
    }

    /// <summary>
    /// Shows the logo from encoded image bytes and rescales its mesh so the picture keeps its
    /// proportions. Null hides the logo and leaves every logo field as it was.
    /// </summary>
    public void SetLogoOnIce(byte[] parLogo)
    {
        if (parLogo != null)
        {
            // LoadImage replaces the 100x100 placeholder size with the image's real size; the true
            // argument makes the texture non-readable from script afterwards.
            Texture2D picture = new Texture2D(100, 100);
            picture.LoadImage(parLogo, true);
            CreatorGUI.Instance.Logo.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", picture);
            CreatorGUI.Instance.Logo.GetComponent<MeshRenderer>().enabled = true;

            if (picture.width != picture.height)
            {
                // Tall logo, e.g. 200x400: the ratio is 0.5, so the x scale is halved while y and
                // z keep their defaults.
                if (picture.width < picture.height)
                {
					calculatedLogoRatio = (float)picture.width /  (float)picture.height; 
                    float width = defaultLogoScale.x * calculatedLogoRatio;
                    CreatorGUI.Instance.Logo.transform.localScale = new Vector3(width, defaultLogoScale.y, defaultLogoScale.z);
					logoIsSquared = false;
					logoIsWider = false;
                }
                else
                {
                    // Wide logo, e.g. 400x200: the ratio is again 0.5, and the z scale is halved
                    // instead of x.
                    calculatedLogoRatio = (float)picture.height / (float)picture.width;
                    float heigth = defaultLogoScale.z * calculatedLogoRatio;
                    CreatorGUI.Instance.Logo.transform.localScale = new Vector3(defaultLogoScale.x, defaultLogoScale.y, heigth);
                    logoIsSquared = false;
                    logoIsWider = true;
                }
            }
            else
            {
                // Square logo: the default scale is restored, while calculatedLogoRatio and
                // logoIsWider keep the values from the last non-square logo.
                CreatorGUI.Instance.Logo.transform.localScale = defaultLogoScale;
                logoIsSquared = true;
            }
        }
        else
        {
            CreatorGUI.Instance.Logo.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Shared by the sponsor setters. It loads the bytes into a new texture on the transform's
    /// renderer and shows it, or hides the renderer on null. It returns whether a picture was
    /// shown.
    /// </summary>
    bool setPictureOnTransform(byte[] parPic, Transform parTr)
    {
        if (parPic != null) {
            Texture2D picture = new Texture2D(100, 100);
            picture.LoadImage(parPic, true);
            parTr.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", picture);
            parTr.GetComponent<MeshRenderer>().enabled = true;
            return true;
        }
        else {
            parTr.GetComponent<MeshRenderer>().enabled = false;
            return false;
        }
    }

    /// <summary>
    /// Each sponsor code puts one image on two transforms, the second being the mirrored spot on
    /// the other side. Only the first call's result is kept; it always equals the second's, since
    /// both calls get the same bytes.
    /// </summary>
    public void SetSponsor_Code1_Eis(byte[] parSponsor)
    {
        sponsor1set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Eis/Links"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Eis/Rechts"));
    }

    public void SetSponsor_Code21_BoardsLeft1(byte[] parSponsor)
    {
        sponsor21set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/LinksOben1"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/RechtsUnten1"));
    }

    public void SetSponsor_Code22_BoardsRight1(byte[] parSponsor)
    {
        sponsor22set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/RechtsOben1"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/LinksUnten1"));
    }

    public void SetSponsor_Code3_Net(byte[] parSponsor)
    {
        sponsor3set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Netz/Links"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Netz/Rechts"));
    }

    public void SetSponsor_Code41_BoardsEndzoneLeftOfGoal(byte[] parSponsor)
    {
        sponsor41set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/LinksMitte2"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/RechtsMitte1"));
    }

    public void SetSponsor_Code42_BoardsEndzoneRightOfGoal(byte[] parSponsor)
    {
        sponsor42set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/LinksMitte1"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/RechtsMitte2"));
    }

    public void SetSponsor_Code51_BoardsLeft2(byte[] parSponsor)
    {
        sponsor51set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/LinksOben2"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/RechtsUnten2"));
    }

    public void SetSponsor_Code52_BoardsRight2(byte[] parSponsor)
    {
        sponsor52set = setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/RechtsOben2"));
        setPictureOnTransform(parSponsor, CreatorGUI.Instance.Sponsoren.transform.Find("Banden/LinksUnten2"));
    }

    /// <summary>
    /// Turns off every sport and floor object first, so exactly one pair is left on. The ice floor
    /// serves both EISHOCKEY and RINGETTE. An unlisted value leaves all of them off and only prints
    /// a message.
    /// </summary>
    public void SetActivateForSport(Sportmode par)
    {
        SportSelected = par;

        transform.Find("StadionAlles/Sports/Eishockey").gameObject.SetActive(false);
        transform.Find("StadionAlles/Sports/Inline").gameObject.SetActive(false);
        transform.Find("StadionAlles/Sports/Ringette").gameObject.SetActive(false);
        transform.Find("StadionAlles/Sports/Soccer").gameObject.SetActive(false);
        transform.Find("StadionAlles/Floors/Ice").gameObject.SetActive(false);
        transform.Find("StadionAlles/Floors/Rubber").gameObject.SetActive(false);
        transform.Find("StadionAlles/Floors/Gras").gameObject.SetActive(false);

        switch (SportSelected)
        {
            case Sportmode.EISHOCKEY:
                transform.Find("StadionAlles/Sports/Eishockey").gameObject.SetActive(true);
                transform.Find("StadionAlles/Floors/Ice").gameObject.SetActive(true);
                break;
            case Sportmode.INLINE:
                transform.Find("StadionAlles/Sports/Inline").gameObject.SetActive(true);
                transform.Find("StadionAlles/Floors/Rubber").gameObject.SetActive(true);
                break;
            case Sportmode.RINGETTE:
                transform.Find("StadionAlles/Sports/Ringette").gameObject.SetActive(true);
                transform.Find("StadionAlles/Floors/Ice").gameObject.SetActive(true);
                break;
            case Sportmode.SOCCER:
                transform.Find("StadionAlles/Sports/Soccer").gameObject.SetActive(true);
                transform.Find("StadionAlles/Floors/Gras").gameObject.SetActive(true);
                break;
            default:
                print("activate new sport here");
                break;
        }
    }
    /// <summary>
    /// Runs the start path in the first Update, not in Awake, so that Start has already run for
    /// every object present when the scene loaded.
    /// </summary>
    void Update()
    {
        if (!firstUpdate)
        {
            if (StartWithCreator)
            {
                if (AndActivateVideoCreator)
                    testVideoCreatorStart();
                else testCreatorStart();
            }
            else StopCreator();

            firstUpdate = true;
        }

    }

    public Spielfeld_DataModel GetSpielfeld_DataModel()
    {
        return spielfeldScript.GetSpielfeldDM();
    }

    /// <summary>
    /// Returns at once. onFinish is called from the coroutine after the frame has finished
    /// rendering, and receives the cropped texture.
    /// </summary>
    public void GetTexture(Action<Texture2D>  onFinish) {
        StartCoroutine(CamPixelsToTex(onFinish));
    }

    /// <summary>
    /// Editor test start. It loads the chosen language, then opens the mobile player when
    /// MobileVersion is set; otherwise CreatorOverPlayer chooses between the object creator and the
    /// desktop player.
    /// </summary>
    void testCreatorStart()
    {
        InputHandler.Instance.SetOn(true);

        //-------Laden des Spielfeldes aus Datei------------------
        SimpleLocalizator parLocal = new SimpleLocalizator("Localization/KeyTranslations",
             "Localization/TextTranslations",
        "" );
        var v = CreatorTestLanguage;
        switch (v)
        {
            case TestingLanguage.EN_US:
                parLocal.LoadTranslation(LanguageTag.en_US);
                break;
            case TestingLanguage.DE:
                parLocal.LoadTranslation(LanguageTag.de);
                break;
            case TestingLanguage.RU:
                parLocal.LoadTranslation(LanguageTag.ru);
                break;
            case TestingLanguage.FR:
                parLocal.LoadTranslation(LanguageTag.fr);
                break;
            case TestingLanguage.CS:
                parLocal.LoadTranslation(LanguageTag.cs);
                break;
            case TestingLanguage.SK:
                parLocal.LoadTranslation(LanguageTag.sk);
                break;
            case TestingLanguage.NO:
                parLocal.LoadTranslation(LanguageTag.no);
                break;
            case TestingLanguage.SV:
                parLocal.LoadTranslation(LanguageTag.sv);
                break;
            case TestingLanguage.FI:
                parLocal.LoadTranslation(LanguageTag.fi);
                break;
            case TestingLanguage.LV:
                parLocal.LoadTranslation(LanguageTag.lv);
                break;
            case TestingLanguage.ES:
                parLocal.LoadTranslation(LanguageTag.es);
                break;
            case TestingLanguage.PT:
                parLocal.LoadTranslation(LanguageTag.pt);
                break;
            case TestingLanguage.ZH_CN:
                parLocal.LoadTranslation(LanguageTag.zh_CN);
                break;
            case TestingLanguage.PL:
                parLocal.LoadTranslation(LanguageTag.pl);
                break;
            default:
                Debug.LogError("Attention, no langauge selected!");
                break;
        }
        // Pushes the localizator into the GUI even when no case matched and only an error was
        // logged.
        UpdateTranslation(parLocal);

        if (MobileVersion == false)
        {
            if (CreatorOverPlayer == true)
            {
                CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.OBJECT_CREATOR, "", false, CameraSetting.DEFAULT);
                InitDefaultCreatorStart();

                // The DEFAULT_START record is made after the goals exist, so its snapshot of the
                // data model includes them.
                spielfeldScript.GetAufnahmen().MakeNewRecord(
                           new Record(
                            RecordType.DEFAULT_START,
                            -1,
                            spielfeldScript.GetSpielfeldDM()
                           )
                         );
            }
            else
            {

                CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.PLAYER, "Test Drill Name", false, CameraSetting.DEFAULT);
            }
        }
        else
        {
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.MOBILE_PLAYER, "Test Drill Name", false, CameraSetting.MOBILE_LANDSCAPE);
        }
    }

    /// <summary>
    /// Video test start, always in English. Here CreatorOverPlayer is tested before MobileVersion,
    /// so the video creator opens even when MobileVersion is set.
    /// </summary>
    void testVideoCreatorStart()
    {
        InputHandler.Instance.SetOn(true);

        //-------Laden des Spielfeldes aus Datei------------------
        SimpleLocalizator parLocal = new SimpleLocalizator("Localization/KeyTranslations",
             "Localization/TextTranslations",
        "");
        parLocal.LoadTranslation(LanguageTag.en_US);
        UpdateTranslation(parLocal);
        print("START loading");
        VideoCreatorPlayer_AvPro.Instance.LoadVideoForTesting();

        if (CreatorOverPlayer == true)
        {
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.VIDEO_OBJECTS, "", false, CameraSetting.VIDEO_CREATOR);
            InitDefaultVideoCreatorDM();
            spielfeldScript.GetAufnahmen().MakeNewRecord(
                       new Record(
                        RecordType.DEFAULT_START,
                        -1,
                        spielfeldScript.GetSpielfeldDM()
                       )
                     );
        }

        else if (!MobileVersion){
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.VIDEO_PLAYER, "", false, CameraSetting.VIDEO_PLAYER);
        }
        else
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.MOBILE_VIDEO_PLAYER, "", false, CameraSetting.VIDEO_PLAYER);
    }

    /// <summary>
    /// Called by both test start paths; the creator font is chosen from the localizator's
    /// LanguageTag.
    /// </summary>
    public void UpdateTranslation(ILocalizator par)
    {
        langSetter.UpdateGUItoLoadedLanguageIn(par);
        AppLogic.Instance.InitCreatorFont(par.LanguageTag);
    }

    /// <summary>
    /// Opens a saved scene for editing. If DataManager reports that a puck animation could not be
    /// loaded, the scene opens in the PLAYER state with the third argument set to true, and no LOAD
    /// record is made.
    /// </summary>
    public void EditExistingScene(Spielfeld_DataModel dataModel, Action<CreatorState> parOnExitFunction, AudioClip audioComment)
    {
        InputHandler.Instance.SetOn(true);
        OnExitFunction = parOnExitFunction;
        AudioComment.Instance.LoadAudio(audioComment);

        if (dataManager.LoadSceneFromDataModel(dataModel, true))
        {
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.OBJECT_CREATOR, "", false, dataModel.CamSetting);

            // The LOAD snapshot is taken after loading, when DataManager has already stamped the
            // model with the current version.
            spielfeldScript.GetAufnahmen().MakeNewRecord(
                       new Record(
                        RecordType.LOAD,
                        -1,
                        spielfeldScript.GetSpielfeldDM()
                       )
                     );
        }
        else
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.PLAYER, "", true, dataModel.CamSetting);
    }

    /// <summary>
    /// Loads with player scale-up and ignores the load result. The mobile build shows no scene name
    /// and forces MOBILE_LANDSCAPE instead of the model's camera setting.
    /// </summary>
    public void StartPlayer(Spielfeld_DataModel dataModel, Action<CreatorState> parOnExitFunction, string sceneName, AudioClip audioComment)
    {
        InputHandler.Instance.SetOn(true);
        OnExitFunction = parOnExitFunction;
        AudioComment.Instance.LoadAudio(audioComment);
        dataManager.LoadSceneFromDataModel(dataModel, true);
        if (!MobileVersion) {
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.PLAYER, sceneName, false, dataModel.CamSetting);
        }
        else
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.MOBILE_PLAYER, "", false, CameraSetting.MOBILE_LANDSCAPE);
    }

    /// <summary>
    /// Loads only lines, squares, circles and texts through LoadVideoSceneFromDataModel, then opens
    /// the VIDEO_PLAYER state with the VIDEO_CREATOR camera; no record is made.
    /// </summary>
    public void EditExistingVideo(Spielfeld_DataModel dataModel, Action<CreatorState> parOnExitFunction, string URL, AudioClip audioComment)
    {
        InputHandler.Instance.SetOn(true);
        OnExitFunction = parOnExitFunction;
        AudioComment.Instance.LoadAudio(audioComment);
        VideoCreatorPlayer_AvPro.Instance.LoadVideo(URL);
        dataManager.LoadVideoSceneFromDataModel(dataModel);

        CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.VIDEO_PLAYER, "", false, CameraSetting.VIDEO_CREATOR);
    }

    /// <summary>
    /// Loads the same way as EditExistingVideo; only the GUI state differs between desktop and
    /// mobile.
    /// </summary>
    public void StartVideoPlayer(Spielfeld_DataModel dataModel, Action<CreatorState> parOnExitFunction, string URL, AudioClip audioComment)
    {
        InputHandler.Instance.SetOn(true);
        OnExitFunction = parOnExitFunction;
        AudioComment.Instance.LoadAudio(audioComment);
        VideoCreatorPlayer_AvPro.Instance.LoadVideo(URL);
        dataManager.LoadVideoSceneFromDataModel(dataModel);
        if (!MobileVersion) {
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.VIDEO_PLAYER, "", false, CameraSetting.VIDEO_PLAYER);
        }
        else 
            CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.MOBILE_VIDEO_PLAYER, "", false, CameraSetting.VIDEO_PLAYER);
    }


    /// <summary>
    /// Undoes the start paths: input and popup off, field and record history cleared, GUI set to
    /// OFF and audio cleared. OnExitFunction is not reset here.
    /// </summary>
    public void StopCreator()
    {
        InputHandler.Instance.SetOn(false);
        PopUpLayer.Instance.SetOn(false, PopupState.OFF, "");
        spielfeldScript.ClearField(true,false);
        spielfeldScript.RecordAblaufLeeren();
        CreatorGUI.Instance.ActivateCreatorGUI_For(CreatorState.OFF, "", false, CameraSetting.DEFAULT);
        AudioComment.Instance.ClearAudio();

    }

    /// <summary>
    /// Loads without player scale-up and ignores the result, unlike the entry points above, which
    /// pass true.
    /// </summary>
    public void LoadRecord(Spielfeld_DataModel datensatz)
    {
        dataManager.LoadSceneFromDataModel(datensatz,false);
    }

    /// <summary>
    /// Stored by each of the four entry methods, replacing any earlier callback; this class never
    /// invokes it.
    /// </summary>
    public Action<CreatorState> OnExitFunction;

    /// <summary>
    /// The screenshot file is written separately. The returned texture comes from ReadPixels in
    /// cropTexAndCopyToFinalTex, which needs the frame fully rendered, hence the wait for the end
    /// of the frame.
    /// </summary>
    IEnumerator CamPixelsToTex(Action<Texture2D> onFinish)
    {
        // On iPhone only the bare file name is passed; on other platforms the file goes under
        // persistentDataPath.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            ScreenCapture.CaptureScreenshot("screenshoot.png");
        else
            ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/screenshoot.png");

        yield return null;

        yield return new WaitForEndOfFrame();
        cropTexAndCopyToFinalTex();

        // Only the scratch texture is destroyed; finalTex is kept because onFinish receives it.
        Destroy(tex);//destroy original tex to save memory

        onFinish.Invoke(finalTex);
    }

    /// <summary>
    /// Performs the same capture, but encodes the cropped image to PNG, destroys both textures and
    /// writes the bytes as testPic.png under DataManager's local path.
    /// </summary>
    IEnumerator CamPixelsToLocalFile()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            ScreenCapture.CaptureScreenshot("screenshoot.png");
        else
            ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/screenshoot.png");


        yield return new WaitForEndOfFrame();
        cropTexAndCopyToFinalTex();

        byte[] imageBytes = finalTex.EncodeToPNG();


        Destroy(tex);//destroy original tex to save memory
        Destroy(finalTex);
        File.WriteAllBytes(dataManager.GetLocalDataPath() + "/testPic.png", imageBytes);
        print("savePicture at:" + dataManager.GetLocalDataPath());


    }

    //remove white space around HockeyField by cropping 
    void cropTexAndCopyToFinalTex()
    {
        // crop Texture first
        Color transparent = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        // Reads the tactic camera's pixel rectangle from the current render target into a texture
        // of the same size, placed at (0,0).
        tex = new Texture2D(tacticCam.pixelWidth, tacticCam.pixelHeight);
        tex.ReadPixels(tacticCam.pixelRect, 0, 0);
        tex.Apply();
        //remove black space on left side
        for (int y = 0; y < tex.height; y++)
        {
            // Each row is cleared from the left edge up to its first non-black pixel, so black
            // pixels inside the picture are kept. A fully black row becomes fully transparent
            // here.
            for (int x = 0; x < tex.width; x++)
            {
                if (tex.GetPixel(x, y).r == 0.0f && tex.GetPixel(x, y).g == 0.0f && tex.GetPixel(x, y).b == 0.0f)
                {
                    tex.SetPixel(x, y, transparent);
                }
                else
                    break;
            }

        }
        tex.Apply();
        //remove black space on right side
        for (int y = 0; y < tex.height; y++)
        {
            // The same pass from the right edge. On a row the left pass has already cleared, the
            // first pixel is transparent white rather than black, so the loop stops at once.
            for (int x = tex.width - 1; x >= 0; x--)
            {
                if (tex.GetPixel(x, y).r == 0.0f && tex.GetPixel(x, y).g == 0.0f && tex.GetPixel(x, y).b == 0.0f)
                {
                    tex.SetPixel(x, y, transparent);
                }
                else
                    break;
            }
        }
        tex.Apply();

        int upperSpacing = 0;
        int bottomSpacing = 0;
        int leftSpacing = 0;
        int rightSpacing = 0;

        // Borders are measured only along the centre column and the centre row, by counting
        // transparent pixels up to the first visible one. If that column or row is transparent
        // throughout, the spacing stays 0, because it is assigned only on break.
        int counter = 0;
        //find transparent Space on top and bottom ( should be exactly same amount of space)
        for (int y = 0; y < tex.height; y++)
        {
            //first test top
            if (tex.GetPixel((int)tex.width / 2, y).a == 0)
                counter++; //hier ist noch alles leer, zähle nur das nötige Spacing
            else { upperSpacing = counter; break; }//Objekte sind schon sichtbar, breche ab und setze Spacing
        }

        counter = 0;//setze zählbereich zurück
        for (int y = tex.height - 1; y >= 0; y--)
        {
            //now test bottom 
            if (tex.GetPixel((int)tex.width / 2, y).a == 0)
                counter++;//hier ist noch alles leer, zähle nur das nötige Spacing
            else { bottomSpacing = counter; break; }//Objekte sind schon sichtbar, breche ab und setze Spacing
        }

        counter = 0;//setze zählbereich zurück
        for (int x = 0; x < tex.width; x++)
        {
            //first test left
            if (tex.GetPixel(x, (int)tex.height / 2).a == 0)
                counter++; //hier ist noch alles leer, zähle nur das nötige Spacing
            else { leftSpacing = counter; break; }//Objekte sind schon sichtbar, breche ab und setze Spacing
        }

        counter = 0;//setze zählbereich zurück
        for (int x = tex.width - 1; x >= 0; x--)
        {
            //now test right 
            if (tex.GetPixel(x, (int)tex.height / 2).a == 0)
                counter++;//hier ist noch alles leer, zähle nur das nötige Spacing
            else { rightSpacing = counter; break; }//Objekte sind schon sichtbar, breche ab und setze Spacing
        }

        //fill other Texture with color from first Texture with defined Spacing
        finalTex = new Texture2D(tex.width - (leftSpacing + rightSpacing), tex.height - (upperSpacing + bottomSpacing));
        // Example: a 1000x600 texture with left 100, right 120, 20 counted from y = 0 and 30 from
        // the other end gives a 780x550 finalTex, whose pixel (0,0) is copied from (100,20).
        for (int y = 0; y < finalTex.height; y++)
        {
            for (int x = 0; x < finalTex.width; x++)
            {
                finalTex.SetPixel(x, y, tex.GetPixel(leftSpacing + x, upperSpacing + y));
            }
        }
    }

    /// <summary>
    /// A model is playable when its version is at most the app's data model version: with app
    /// version 4, versions 3 and 4 give true and 5 gives false.
    /// </summary>
    public bool CanPlayThisDatamodel(Spielfeld_DataModel par)
    {
        if(par.Version <= AppLogic.Instance.GetDataModelVersionNumber())
        {
            return true;
        }
        else return false;
    }

    public void SetFileCanBeEdited(bool par)
    {
        fileCanBeEdited = par;
    }

    public AudioClip GetAudioCommentClip()
    {
        return AudioComment.Instance.GetAudioClip();
    }

    public bool GetAudioRecorderOn()
    {
        return audioRecorderOn;
    }

    public bool GetFileCanBeEdited()
    {
        return fileCanBeEdited;
    }

    public bool GetLogoIsWider()
    {
        return logoIsWider;
    }

    /// <summary>
    /// Reports whether the last SetSponsor_Code1_Eis call received image bytes; the sponsor getters
    /// below do the same for their own codes.
    /// </summary>
    public bool GetSponsor1set()
    {
        return sponsor1set;
    }

    public bool GetSponsor21set()
    {
        return sponsor21set;
    }

    public bool GetSponsor22set()
    {
        return sponsor22set;
    }

    public bool GetSponsor3set()
    {
        return sponsor3set;
    }

    public bool GetSponsor41set()
    {
        return sponsor41set;
    }

    public bool GetSponsor42set()
    {
        return sponsor42set;
    }

    public bool GetSponsor51set()
    {
        return sponsor51set;
    }

    public bool GetSponsor52set()
    {
        return sponsor52set;
    }
}
