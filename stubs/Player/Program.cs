// Stand-in for the Unity player and the scene that hosts App: the root object with its NoesisView
// (the root XAML), DragDropManager and App with its serialized fields, then the frames. Standard
// input stands in for screen, mouse and keyboard; the commands are listed in README.md.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Input;
using Noesis;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityStub;
using FileDescription = GALLANIX.UI.UserControls.FileDescription;
using OpenFileDialog = GALLANIX.UI.UserControls.OpenFileDialog;

internal static class Program
{
    private static readonly ConcurrentQueue<string> _input = new ConcurrentQueue<string>();
    private static NoesisView _view;
    private static bool _quit;
    private static int _waitFrames;
    private static GameObject _creator, _eventIconPrefab, _explosionPrefab;
    private static readonly Dictionary<string, System.Drawing.RectangleF> _boxes = new Dictionary<string, System.Drawing.RectangleF>();

    private static int Main(string[] args)
    {
        if (args.Contains("--data-upload"))
        {
            return dataUpload();
        }
        bool mobile = args.Contains("--mobile");
        buildCreator(mobile);
        var root = new GameObject("Root");
        _view = root.AddComponent<NoesisView>();
        _view.XamlPath = "Assets/Manager/Views/Root.xaml";
        _view.LoadXaml();
        root.AddComponent<DragDropManager>();
        root.AddComponent<GALLANIX.MainThreadTaskScheduler>();

        // The scene names App by its type; its serialized fields hold the scene's values.
        Type appType = Type.GetType("TELTALIA.Coach.App, TELTALIA");
        if (appType == null)
        {
            Console.WriteLine("error: App is not in the build");
            return 1;
        }
        object app = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(appType).Invoke(root, null);
        setField(app, "mobileVersion", mobile);
        setField(app, "applicationVersion", "1.2.0");
        setField(app, "bundleVersion", 120);
        setField(app, "portraitModeWidth", 720);
        setField(app, "landscapeModeHeight", 720);

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                _input.Enqueue(line);
            }
            _input.Enqueue("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        PlayerLoop.RunFrame();
        Console.WriteLine("ready");
        while (!_quit)
        {
            // One command at a time, in a frame (as input arrives in Unity), with frames between
            // them so that animations and answers can come in.
            if (_waitFrames > 0)
            {
                _waitFrames--;
            }
            else if (_input.TryDequeue(out string line))
            {
                _waitFrames = 5;
                MainThread.Post(() => execute(line));
            }
            layOut();
            PlayerLoop.RunFrame();
            Thread.Sleep(PlayerLoop.FrameMilliseconds);
        }
        return 0;
    }

    /// <summary>
    /// The board's part of the scene (CREATOR): the objects that the board's code finds by name or
    /// path and the references the scene sets, as plain objects without art. Both editions' GUIs are
    /// there, as in the scene; CreatorGUI shows one of them. The board is off until a scene opens.
    /// </summary>
    internal static void buildCreator(bool mobile)
    {
        var creator = _creator = new GameObject("CREATOR");
        creator.SetActive(false);
        var control = creator.AddComponent<CreatorControl>();
        control.StartWithCreator = false;
        control.MobileVersion = mobile;
        creator.AddComponent<InputHandler>();
        creator.AddComponent<AppLogic>().DefaultFont = Font.CreateDynamicFontFromOSFont(new[] { "DejaVu Sans" }, 1);
        creator.AddComponent<LanguageSetter>();
        creator.AddComponent<AudioSource>();
        creator.AddComponent<AspectRatioController>();
        buildPrefabs(child(creator, "Spielfeld").AddComponent<SpielfeldLogik>());
        child(creator, "Spielfeld/Leinwand");
        foreach (string path in new[] { "Sports/Eishockey", "Sports/Inline", "Sports/Ringette", "Sports/Soccer", "Floors/Ice", "Floors/Rubber", "Floors/Gras" })
        {
            child(creator, "StadionAlles/" + path);
        }
        // The GUI lies above the ice and the cameras that look down on it, before its own camera,
        // so that neither camera's rays meet the other's objects.
        GameObject gui = child(creator, "GUI");
        gui.transform.localPosition = new Vector3(0f, 100f, 0f);
        var creatorGui = gui.AddComponent<CreatorGUI>();
        creatorGui.Logo = child(gui, "Logo");
        creatorGui.Sponsoren = child(gui, "Sponsoren");
        foreach (string net in new[] { "LeftUp", "LeftMiddle", "LeftDown", "RightUp", "RightMiddle", "RightDown" })
        {
            child(creator, "StadionAlles/Konstruktion/NetzKonstruktionen/Netz_" + net).AddComponent<MeshRenderer>();
        }
        meshed(creator, "TaktikViewElemente/Ebene");
        creatorGui.Logo.AddComponent<MeshRenderer>();
        var sponsors = new List<string> { "Eis/Links", "Eis/Rechts", "Netz/Links", "Netz/Rechts" };
        foreach (string side in new[] { "Links", "Rechts" })
        {
            foreach (string row in new[] { "Oben", "Mitte", "Unten" })
            {
                sponsors.Add("Banden/" + side + row + "1");
                sponsors.Add("Banden/" + side + row + "2");
            }
        }
        foreach (string sponsor in sponsors)
        {
            child(creatorGui.Sponsoren, sponsor).AddComponent<MeshRenderer>();
        }
        GameObject tacticCamera = child(creator, "Kameras/TaktikCam");
        tacticCamera.AddComponent<Camera>();
        var tactic = tacticCamera.AddComponent<TaktikKamera>();
        tactic.BlockTouch1 = child(creator, "BlockTouch1");
        tactic.BlockTouch2 = child(creator, "BlockTouch2");
        GameObject tribuneCamera = child(creator, "Kameras/TribuneCam");
        tribuneCamera.AddComponent<Camera>();
        tribuneCamera.AddComponent<TribuneKamera>();
        child(creator, "Kameras/CreatorGUICamCustom").AddComponent<Camera>().transform.localPosition = new Vector3(0f, 100f, -10f);
        // PlayVideoLogic has a PlayButton_Select as PlayAnimationLogic has, so it is not on GUI, where
        // the drill's play button sends.
        GameObject video = child(creator, "VideoPlayer");
        video.AddComponent<MediaPlayer>();
        video.AddComponent<VideoCreatorPlayer_AvPro>();
        video.AddComponent<PlayVideoLogic>();
        gui.AddComponent<PlayAnimationLogic>();
        gui.AddComponent<PlayAnimationGUI>().GUI_Background = meshed(gui, "GUI_Background");
        gui.AddComponent<PlayVideoGUI>();
        gui.AddComponent<ObjectCreatorLogic>();
        gui.AddComponent<RecordActionGUI>();
        foreach (string mode in new[] { "NORMAL/", "MOBILE/" })
        {
            buildBoardGui(child(gui, mode + "DRILL"), child(gui, mode + "VIDEO"), gui, video);
        }
        buildEditor(child(gui, "NORMAL/DRILL"), gui);
        GameObject views = button(gui, "NORMAL/DRILL/TAC_VIEWS");
        foreach (string view in new[] { "DEFAULT", "HALF_ICE_DEF", "HALF_ICE_OFF", "PERIOD_DEF", "PERIOD_NEUT", "PERIOD_OFF" })
        {
            button(views, view, gui, "View_" + pascal(view));
        }
        tactic.ButtonDefaultGraphic = sprites(views, "DEFAULT/Graphic");
        tactic.ButtonHalfIceDefGraphic = sprites(views, "HALF_ICE_DEF/Graphic");
        tactic.ButtonHalfIceOffGraphic = sprites(views, "HALF_ICE_OFF/Graphic");
        tactic.ButtonPeriodDefGraphic = sprites(views, "PERIOD_DEF/Graphic");
        tactic.ButtonPeriodNeutGraphic = sprites(views, "PERIOD_NEUT/Graphic");
        tactic.ButtonPeriodOffGraphic = sprites(views, "PERIOD_OFF/Graphic");
        creator.SetActive(true);
    }

    /// <summary>
    /// One edition's board GUI: the drill player's details, perspectives, help, play bar and hide
    /// button, the video player's, the close buttons and the timing bars. Buttons send to the GUI
    /// object (CreatorGUI, PlayAnimationGUI, PlayVideoGUI, PlayAnimationLogic) or, for the video's
    /// play button, to PlayVideoLogic on the video player.
    /// </summary>
    private static void buildBoardGui(GameObject drill, GameObject video, GameObject gui, GameObject videoPlayer)
    {
        GameObject play = child(drill, "PLAY_ANIMATION");
        button(play, "SET/PA_DETAILS/STADIUM", gui, "Details_Stadium", true);
        button(play, "SET/PA_DETAILS/PATH", gui, "Details_Path", true);
        button(play, "SET/PA_DETAILS/DONE", gui, "Details_Done", true);
        button(play, "SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TACTIC", gui, "Perspective_Tactic", true);
        button(play, "SET/PA_PERSPECTIVES/PERS_OUTSIDE/PERS_TRIBUNE", gui, "Perspective_Tribune", true);
        button(play, "SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_1ST", gui, "Perspective_1st", true);
        button(play, "SET/PA_PERSPECTIVES/PERS_PLAYER/PERS_3RD", gui, "Perspective_3rd", true);
        button(play, "SET/PA_PERSPECTIVES/CANCEL", gui, "Perspective_Cancel", true);
        texts(play, "SET/PA_HELP/Text", "SET/PA_HELP/Title", "SceneName");
        sprites(play, "SET/PA_HELP/HELP_Area");
        sprites(button(play, "HIDE", gui, "HideUI", true), "Sprite1", "Sprite2");
        buildPlayBar(child(play, "PLAYBAR"), gui, gui, false);
        button(drill, "CRE_CLOSE", gui, "Close", false);
        buildTimingBar(child(drill, "RECORD_ACTION/TIMINGBAR/TimingLine"));
        GameObject playVideo = child(video, "PLAY_VIDEO");
        texts(playVideo, "SET/PV_HELP/Text", "SET/PV_HELP/Title");
        sprites(playVideo, "SET/PV_HELP/HELP_Area");
        sprites(button(playVideo, "HIDE", gui, "HideVideoUI", true), "Sprite1", "Sprite2");
        buildPlayBar(child(playVideo, "PLAYBAR"), gui, videoPlayer, true);
        button(video, "CRE_CLOSE", gui, "Close", false);
        buildTimingBar(child(video, "VIDEO_TIMINGS/TIMINGBAR/TimingLine"));
    }

    /// <summary>
    /// The desktop edition's editing buttons, which send to the GUI object: the modes, the object
    /// creator's buttons (one for a value carries it at the end of its name, as OC_BLOCK_3) and the
    /// recording buttons with the icons that RecordActionGUI shows.
    /// </summary>
    private static void buildEditor(GameObject drill, GameObject gui)
    {
        foreach (string mode in new[] { "OBJECT_CREATOR", "RECORD_ACTION", "PLAY_ANIMATION" })
        {
            button(drill, "MODES/MODE_" + mode, gui, "Mode_" + pascal(mode));
        }
        string[] positions = Enum.GetNames(typeof(SpielerPosition));
        IEnumerable<string> numbers(int from, int count) => Enumerable.Range(from, count).Select(i => i.ToString());
        var valued = new (string Kind, IEnumerable<string> Values)[]
        {
            ("PLAYER", positions), ("OBJECT", new[] { "puck", "cone", "tire", "cart tire", "stick", "rink divider", "goal", "tiny goal" }),
            ("DRAWING", new[] { "Line", "Square", "Circle", "Text" }), ("POSITION", positions), ("BLOCK", numbers(1, 6)),
            ("NUMBER", numbers(-10, 110)), ("COLOR", numbers(1, 3)), ("SIZE", numbers(1, 3))
        };
        foreach ((string kind, IEnumerable<string> values) in valued)
        {
            foreach (string value in values)
            {
                button(drill, "OBJECT_CREATOR/OC_" + kind + "_" + value, gui, "OC_" + pascal(kind));
            }
        }
        foreach (string action in new[] { "ROTATE", "DELETE", "UNDO", "CLEAR_FIELD", "STICK_SIDE", "FILL", "ARROW_START", "ARROW_END", "BOLD", "SHOW_ON_EXIT" })
        {
            button(drill, "OBJECT_CREATOR/OC_" + action, gui, "OC_" + pascal(action));
        }
        foreach (string action in new[] { "TURN", "DONE", "SPEED", "TAKE", "TIME", "PASS", "SHOOT", "DUMP", "UNDO", "CANCEL", "OK" })
        {
            button(drill, "RECORD_ACTION/BUTTONS/RA_" + action, gui, "RA_" + (action == "OK" ? action : pascal(action)));
        }
        meshed(drill, "RECORD_ACTION/BUTTONS/RA_TURN/Vorwaerts");
        meshed(drill, "RECORD_ACTION/BUTTONS/RA_TURN/Rueckwaerts");
        foreach (string speed in Enum.GetNames(typeof(SpeedSetting)))
        {
            meshed(drill, "RECORD_ACTION/BUTTONS/RA_SPEED/" + speed);
        }
    }

    /// <summary>"HALF_ICE_DEF" as "HalfIceDef".</summary>
    private static string pascal(string name)
    {
        return string.Concat(name.Split('_').Select(word => word[0] + word.Substring(1).ToLowerInvariant()));
    }

    /// <summary>
    /// A play bar: play button with its icons, time line with its knob, times, mute button, area and
    /// the audio comment's buttons. Mute and the microphone send to the GUI object.
    /// </summary>
    private static void buildPlayBar(GameObject bar, GameObject gui, GameObject playTarget, bool forVideo)
    {
        sprites(button(bar, "PlayButton", playTarget, "PlayButton", false), "Record", "Stop", "Pause/Sprite", "Pause/Sprite1", "Rewind/Sprite", "Rewind/Sprite1");
        GameObject line = button(bar, "TimeLine");
        line.AddComponent<TimeLine>().FuerVideo = forVideo;
        timeLine(line, button(bar, "TimeLine/TimePassedButton"), 0f);
        button(bar, "PlayTime");
        button(bar, "MaxTime");
        string video = forVideo ? "Video" : "";
        texts(button(bar, "MuteButton", gui, "Mute" + video), "Text (1)");
        sprites(bar, "MuteButton/Sprite (1)", "MuteButton/Sprite (2)");
        child(bar, "Area");
        button(bar, "AudioComment/MicButton", gui, "MicOn" + video, true);
        texts(bar, "AudioComment/Text", "AudioComment/CANCEL/Text");
        sprites(bar, "AudioComment/Mic/Sprite");
    }

    /// <summary>
    /// A timing bar of the recording modes: its knob and the preview icon (with the icons that its
    /// IconSetter sets), which the board sizes whenever it opens, the red zone over the selected
    /// time, the selected icon's marker, and the prefabs of its event icons and explosion.
    /// </summary>
    private static void buildTimingBar(GameObject line)
    {
        var timing = line.AddComponent<TimingLine>();
        timing.EventIconPrefab = _eventIconPrefab;
        timing.ExplosionPrefab = _explosionPrefab;
        GameObject knob = child(line, "TimePassedButton");
        knob.AddComponent<TimingCheckLogic>();
        timeLine(line, knob, 0.5f);
        GameObject preview = child(line, "PreviewIcon");
        preview.AddComponent<VorschauIcon>();
        var iconSetter = preview.AddComponent<IconSetter>();
        iconSetter.stockIconTr = sprites(preview, "StockIcon").transform;
        iconSetter.positionIconTr = sprites(preview, "Position").transform;
        iconSetter.nummerIconTr = texts(preview, "Nummer").transform;
        child(line, "RedZone");
        child(line, "Select");
    }

    /// <summary>
    /// A time line of a bar along the bottom of the screen, for the GUI camera: its knob goes from
    /// -5 to 5, in front of the line (and above it on a timing bar, clear of the event icons). The
    /// line and the knob take a tap.
    /// </summary>
    private static void timeLine(GameObject line, GameObject knob, float knobY)
    {
        line.transform.parent.localPosition = new Vector3(0f, -4.45f, 0f);
        var bounds = line.GetComponent<TimeLine>();
        bounds.TimeButtonStartPos = -5f;
        bounds.TimeButtonEndPos = 5f;
        box(line, 10.4f, 0.3f, 0.1f);
        box(knob, 0.4f, 0.4f, 0.1f).transform.localPosition = new Vector3(0f, knobY, -0.2f);
    }

    /// <summary>
    /// SpielfeldLogik's prefabs, and the timing bars' event icon and explosion. They are kept under
    /// an inactive root, so that they take no part in the scene, as prefabs are assets in Unity: the
    /// props, the line pieces, the puck, the four drawings and the player figure. What a tap on the
    /// ice can hit has a collider box of roughly its real size in metres.
    /// </summary>
    private static void buildPrefabs(SpielfeldLogik field)
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        field.GoalPrefab = box(child(prefabs, "Goal"), 1.83f, 1.22f, 1.1f, 0.61f);
        child(field.GoalPrefab, "Container/ZielOrt");
        field.GoalTinyPrefab = box(child(prefabs, "GoalTiny"), 1.2f, 0.8f, 0.7f, 0.4f);
        child(field.GoalTinyPrefab, "Container/ZielOrt");
        field.ConePrefab = box(child(prefabs, "Cone"), 0.3f, 0.45f, 0.3f, 0.225f);
        field.TirePrefab = box(child(prefabs, "Tire"), 0.6f, 0.2f, 0.6f);
        field.TireCartPrefab = box(child(prefabs, "TireCart"), 1f, 0.6f, 1f, 0.3f);
        field.StickPrefab = box(child(prefabs, "Stick"), 1.6f, 0.05f, 0.1f);
        field.RinkDivPrefab = box(child(prefabs, "RinkDiv"), 4f, 1f, 0.5f, 0.5f);
        GameObject[] lines = Enum.GetNames(typeof(LinienType)).Select(name => meshed(prefabs, name)).ToArray();
        field.PuckPrefab = box(meshed(prefabs, "Puck"), 0.2f, 0.05f, 0.2f);
        field.PuckPrefab.AddComponent<Puck>().LinienPrefabs = lines;
        field.LiniePrefab = drawing<StraightLine>(prefabs, "Linie", "PfeilStart", "PfeilEnde", "Handle0", "Handle1");
        field.SquarePrefab = drawing<Square>(prefabs, "Kante0", "Kante1", "Kante2", "Kante3", "Fuellung", "Handle0", "Handle1", "Handle2", "Handle3");
        field.CirclePrefab = drawing<Circle>(prefabs, "Ring", "Fuellung", "Handle0", "Handle1", "Handle2", "Handle3");
        field.DrawTextPrefab = drawing<DrawText>(prefabs, "Handle0", "Handle1");
        box(texts(field.DrawTextPrefab, "Text"), 2f, 0.6f, 0.05f);
        box(texts(field.DrawTextPrefab, "TextBold"), 2f, 0.6f, 0.05f);
        field.SpielerPrefab = buildPlayer(prefabs, lines);
        _eventIconPrefab = buildEventIcon(prefabs);
        _explosionPrefab = sprites(prefabs, "Explosion");
        var explosion = _explosionPrefab.AddComponent<IconScaler>();
        explosion.NormalSize = new Vector3(1f, 1f, 1f);
        explosion.DragSize = new Vector3(3f, 3f, 3f);
        explosion.DestroyWhenFinished = true;
    }

    /// <summary>
    /// A drawing with its parts, the pieces of unit size that it stretches and the handles (cubes,
    /// as the handles turn with the view).
    /// </summary>
    private static GameObject drawing<T>(GameObject prefabs, params string[] parts) where T : Zeichnung
    {
        GameObject drawing = child(prefabs, typeof(T).Name);
        drawing.AddComponent<T>();
        foreach (string part in parts)
        {
            float size = part.StartsWith("Handle") ? 0.6f : 1f;
            box(meshed(drawing, part), size, part.StartsWith("Handle") ? size : 0.05f, size);
        }
        return drawing;
    }

    /// <summary>
    /// The timing bar's icon of an event: the parts that EventIcon looks up (icon, time, number,
    /// frame and tip of the selection), its speed label, and the details with a button for each
    /// option and the arrows to the neighbours, which send to EventIconDetails.
    /// </summary>
    private static GameObject buildEventIcon(GameObject prefabs)
    {
        GameObject icon = box(child(prefabs, "EventIcon"), 0.4f, 0.4f, 0.4f);
        var eventIcon = icon.AddComponent<EventIcon>();
        eventIcon.SpeedIcon = child(prefabs, "SpeedIcon");
        texts(eventIcon.SpeedIcon, "Text");
        GameObject details = child(icon, "Details");
        details.AddComponent<EventIconDetails>();
        foreach (string option in Enum.GetNames(typeof(OptionType)).Concat(new[] { "NaviBack", "NaviForward" }))
        {
            button(details, option, details, option.StartsWith("Navi") ? option : pascal(option));
        }
        texts(details, "Type");
        sprites(icon, "Frame", "Spitz");
        var scaler = sprites(icon, "Icon").AddComponent<IconScaler>();
        scaler.NormalSize = new Vector3(1f, 1f, 1f);
        scaler.DragSize = new Vector3(1.5f, 1.5f, 1.5f);
        texts(icon, "Icon/Time", "Nummer");
        return icon;
    }

    /// <summary>
    /// The player figure: the parts that Spieler, SpielerAnimation, ModellAnimation, BlickVerhalten,
    /// FollowHead and Rotator look up, and the three models (player, coach, goalie) with the leaves
    /// that the player's sport and colour switch.
    /// </summary>
    private static GameObject buildPlayer(GameObject prefabs, GameObject[] lines)
    {
        GameObject player = child(prefabs, "Spieler");
        setField(player, "_tag", "Spieler");
        box(player, 0.8f, 1.9f, 0.8f, 0.95f);
        player.AddComponent<Spieler>();
        var notation = meshed(player, "Animation").AddComponent<SpielerAnimation>();
        notation.LinienPrefabs = lines;
        notation.IconPrefab = child(prefabs, "Icon");
        notation.IconPrefab.AddComponent<SpriteRenderer>();
        notation.IconSprites = new Sprite[Enum.GetValues(typeof(OnIceEventType)).Length];
        // The hook lies in front of the figure, the handle turned away from the body as Rotator
        // keeps it, and the delete sign beside it; their colliders are on while it is selected.
        var rotator = child(player, "Rotator").AddComponent<Rotator>();
        rotator.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        GameObject hook = box(sprites(player, "Rotator/Hook"), 0.6f, 0.1f, 0.6f);
        hook.transform.localPosition = new Vector3(0f, 0f, 1.5f);
        GameObject delete = box(meshed(player, "Delete"), 0.6f, 0.1f, 0.6f);
        delete.transform.localPosition = new Vector3(1.2f, 0f, 1.2f);
        hook.GetComponent<UnityEngine.Collider>().enabled = delete.GetComponent<UnityEngine.Collider>().enabled = false;
        meshed(player, "Delete/Tex");
        GameObject container = child(player, "Container");
        container.AddComponent<IconScaler>().NormalSize = new Vector3(1f, 1f, 1f);
        child(container, "Blick").AddComponent<BlickVerhalten>();
        child(container, "Blick/AussenCamera").AddComponent<Camera>().enabled = false;
        child(container, "TimingSchatten");
        child(container, "Position").AddComponent<SpriteRenderer>();
        texts(container, "Nummer");
        sprites(container, "Select");
        child(container, "Body/StockIcon").AddComponent<SpriteRenderer>();
        child(container, "Body/KellenPosition");
        const string rollers = "metarig/root/hips_Main/hips_bone/hips/thigh.{0}/shin.{0}/foot.{0}/foot.{0}_end/Rollers{0}";
        const string stick = "metarig/root/hips_Main/hips_bone/hips/spine/chest/upper_arm.R/forearm.R/hand.R/hockeystick/hockeystick_end/Ringette_Stick";
        GameObject fieldPlayer = model(container, "hockeyPlayer012x", "typePlayer", rollers, stick);
        GameObject coach = model(container, "Trainer_Model", "typeTrainer", rollers, stick);
        GameObject goalie = model(container, "Goalie_Model", "typeGoalie",
            "null/main/Charakter/Biped_rig/Root_null_jnt/Spine_FK_null/{0}_Leg_null/{0}_Hip_jnt/{0}_Knee_jnt/{0}_Foot_jnt/{0}_Toe_jnt/Rollers{0}",
            "null/main/player_obj/player", "null/main/Charakter/Biped_rig/Master_con_/Torso_con_/FixSphere");
        child(fieldPlayer, "Player_Cunucks").AddComponent<SkinnedMeshRenderer>();
        child(fieldPlayer, "Hockey_Stick").AddComponent<SkinnedMeshRenderer>();
        child(coach, "Hockey_Stick").AddComponent<SkinnedMeshRenderer>();
        rotator.transformToRotate = child(container, "Body").transform;
        GameObject headCamera = child(container, "Blick/Camera");
        headCamera.AddComponent<Camera>().enabled = false;
        var head = headCamera.AddComponent<FollowHead>();
        head.head1Player = fieldPlayer;
        head.head2Goalie = goalie;
        head.head3Coach = coach;
        return player;
    }

    /// <summary>
    /// A model under Container/Body with its animation, its four wheels on each side (the rollers
    /// path takes the side, L or R) and further leaves with a renderer.
    /// </summary>
    private static GameObject model(GameObject container, string name, string tag, string rollers, params string[] leaves)
    {
        GameObject model = child(container, "Body/" + name);
        setField(model, "_tag", tag);
        model.AddComponent<UnityEngine.Animation>();
        model.AddComponent<ModellAnimation>();
        foreach (string side in new[] { "L", "R" })
        {
            foreach (string wheel in new[] { "Rolle", "Rolle (1)", "Rolle (2)", "Rolle (3)" })
            {
                meshed(model, string.Format(rollers, side) + "/" + wheel);
            }
        }
        foreach (string leaf in leaves)
        {
            meshed(model, leaf);
        }
        return model;
    }

    /// <summary>
    /// A button of the board: its collider, its ButtonActivator with the Text and Sprite it greys,
    /// and, when it has a target, the GUI_TouchReceiver that sends METHOD_Select to it on a tap
    /// (and METHOD_Down and METHOD_Up when the button colours itself while held).
    /// </summary>
    private static GameObject button(GameObject parent, string path, GameObject target = null, string method = null, bool pressColours = false)
    {
        GameObject button = child(parent, path);
        button.AddComponent<UnityEngine.Collider>();
        button.AddComponent<ButtonActivator>();
        texts(button, "Text");
        sprites(button, "Sprite");
        if (target != null)
        {
            var receiver = button.AddComponent<GUI_TouchReceiver>();
            receiver.ReferencedObj = target;
            receiver.DownMethodName = pressColours ? method + "_Down" : "";
            receiver.UpMethodName = pressColours ? method + "_Up" : "";
            receiver.SelectMethodName = method + "_Select";
        }
        return button;
    }

    /// <summary>Labels: a TextMesh with the renderer that draws it and a ColorSetter; returns the last.</summary>
    private static GameObject texts(GameObject parent, params string[] paths)
    {
        GameObject label = null;
        foreach (string path in paths)
        {
            label = meshed(parent, path);
            label.AddComponent<TextMesh>();
            label.AddComponent<ColorSetter>();
        }
        return label;
    }

    /// <summary>Sprites with a ColorSetter; returns the last.</summary>
    private static GameObject sprites(GameObject parent, params string[] paths)
    {
        GameObject sprite = null;
        foreach (string path in paths)
        {
            sprite = child(parent, path);
            sprite.AddComponent<SpriteRenderer>();
            sprite.AddComponent<ColorSetter>();
        }
        return sprite;
    }

    /// <summary>A collider box of the given size, its centre at the given height over the object's origin.</summary>
    private static GameObject box(GameObject target, float x, float y, float z, float centreY = 0f)
    {
        var collider = target.GetComponent<UnityEngine.Collider>() ?? target.AddComponent<UnityEngine.Collider>();
        collider.size = new Vector3(x, y, z);
        collider.center = new Vector3(0f, centreY, 0f);
        return target;
    }

    /// <summary>An object with a mesh renderer.</summary>
    private static GameObject meshed(GameObject parent, string path)
    {
        GameObject shown = child(parent, path);
        shown.AddComponent<MeshRenderer>();
        return shown;
    }

    /// <summary>
    /// DataUpload's own scene: one object with the component and the Text it writes to. Runs
    /// frames until it reports the zip written or an error.
    /// </summary>
    private static int dataUpload()
    {
        var scene = new GameObject("DataUpload");
        var upload = scene.AddComponent<DataUpload>();
        upload.text = scene.AddComponent<UnityEngine.UI.Text>();
        while (!upload.text.text.EndsWith("Zip file created!") && !upload.text.text.Contains("[Error]"))
        {
            PlayerLoop.RunFrame();
            Thread.Sleep(PlayerLoop.FrameMilliseconds);
        }
        PlayerLoop.Quit();
        return upload.text.text.Contains("[Error]") ? 1 : 0;
    }

    private static GameObject child(GameObject parent, string path)
    {
        foreach (string name in path.Split('/'))
        {
            UnityEngine.Transform found = parent.transform.Find(name);
            if (found == null)
            {
                found = new GameObject(name).transform;
                found.SetParent(parent.transform, false);
            }
            parent = found.gameObject;
        }
        return parent;
    }

    private static void setField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static void execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        Console.WriteLine("> " + line.Trim());
        try
        {
            string rest = words.Length > 2 ? words[2] : null;
            switch (words[0])
            {
                case "tree":
                    printTree(words.Length > 1 ? find(words[1]) : _view.Content, 0);
                    break;
                case "click":
                    if (!((ButtonBase)find(words[1])).PerformClick())
                    {
                        throw new InvalidOperationException(words[1] + " is hidden or disabled");
                    }
                    break;
                case "type":
                    var element = find(words[1]);
                    if (element is PasswordBox passwordBox)
                    {
                        passwordBox.Password = rest ?? "";
                    }
                    else
                    {
                        ((TextBox)element).Text = rest ?? "";
                    }
                    break;
                case "check":
                    ((ToggleButton)find(words[1])).IsChecked = true;
                    break;
                case "vm":
                    object dataContext = resolve(words[1]);
                    if (dataContext is IEnumerable items && !(dataContext is string))
                    {
                        int index = 0;
                        foreach (object item in items)
                        {
                            Console.WriteLine($"[{index++}] {describe(item)}");
                        }
                        break;
                    }
                    foreach (PropertyInfo property in dataContext.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    {
                        Console.WriteLine($"{property.Name} = {show(() => property.GetValue(dataContext))}");
                    }
                    break;
                case "set":
                    string[] propertyAndValue = rest.Split(' ', 2);
                    object viewModel = resolve(words[1]);
                    PropertyInfo target = viewModel.GetType().GetProperty(propertyAndValue[0])
                        ?? throw new InvalidOperationException("no property " + propertyAndValue[0]);
                    string text = propertyAndValue.Length > 1 ? propertyAndValue[1] : "";
                    target.SetValue(viewModel, text.StartsWith("@") ? resolve(text) : TypeDescriptor.GetConverter(target.PropertyType).ConvertFromInvariantString(text));
                    break;
                case "run":
                    string[] commandAndArgument = rest.Split(' ', 2);
                    object owner = resolve(words[1]);
                    var command = (ICommand)owner.GetType().GetProperty(commandAndArgument[0]).GetValue(owner);
                    object argument = commandAndArgument.Length > 1 ? commandAndArgument[1] : null;
                    if (argument is string reference && reference.StartsWith("@"))
                    {
                        argument = resolve(reference);
                    }
                    if (!command.CanExecute(argument))
                    {
                        throw new InvalidOperationException(commandAndArgument[0] + " cannot execute");
                    }
                    command.Execute(argument);
                    break;
                case "file":
                    openFile(line.Trim().Substring("file".Length).Trim());
                    break;
                case "press":
                    press(line.Trim().Substring("press".Length).Trim());
                    break;
                case "look":
                    look(line.Trim().Substring("look".Length).Trim());
                    break;
                case "pointer":
                    bool pixels = float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x);
                    HostInput.MousePosition = pixels ? new Vector3(x, float.Parse(rest, CultureInfo.InvariantCulture), 0f) : onScreen(words[1], rest == null ? 0 : int.Parse(rest));
                    if (!pixels)
                    {
                        Console.WriteLine(FormattableString.Invariant($"at {HostInput.MousePosition.x:0} {HostInput.MousePosition.y:0}"));
                    }
                    break;
                case "box":
                    UIElement boxed = elementAt(words[1]);
                    if (rest != null)
                    {
                        float[] xywh = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                        boxed.ScreenBox = _boxes[words[1]] = new System.Drawing.RectangleF(xywh[0], Screen.height - xywh[1] - xywh[3], xywh[2], xywh[3]);
                    }
                    System.Drawing.RectangleF shown = boxed.ScreenBox ?? throw new InvalidOperationException(words[1] + " has no box");
                    Console.WriteLine(FormattableString.Invariant($"box {shown.X:0} {Screen.height - shown.Bottom:0} {shown.Width:0} {shown.Height:0}"));
                    break;
                case "down":
                case "up":
                    HostInput.SetLeftButton(words[0] == "down");
                    break;
                case "key":
                    HostInput.HoldKey(words[1]);
                    break;
                case "wait":
                    _waitFrames = int.Parse(words[1]);
                    break;
                case "quit":
                    PlayerLoop.Quit();
                    _quit = true;
                    break;
                default:
                    throw new InvalidOperationException("unknown command " + words[0]);
            }
            Console.WriteLine("ok");
        }
        catch (Exception e)
        {
            Exception inner = e is TargetInvocationException ? e.InnerException : e;
            Console.WriteLine("error: " + inner.Message);
            Console.Error.WriteLine(inner);
        }
    }

    /// <summary>
    /// A tap on a board button (its object's name or path), as a touch on its collider gives it to
    /// its GUI_TouchReceiver: the press, then the choice on release. A button greyed out by its
    /// ButtonActivator has its collider off and takes no touch.
    /// </summary>
    private static void press(string name)
    {
        GUI_TouchReceiver receiver = GameObject.Find(name)?.GetComponent<GUI_TouchReceiver>()
            ?? throw new InvalidOperationException("no board button " + name);
        if (!receiver.GetComponent<UnityEngine.Collider>().enabled)
        {
            throw new InvalidOperationException(name + " is disabled");
        }
        receiver.SendMessage_DOWN();
        receiver.SendMessage_SELECT();
    }

    /// <summary>
    /// Prints each board object whose path ends with the given names, active or not: whether it is
    /// active, its world position, its world rotation (Euler angles), whether its camera or renderer
    /// is on, and its text.
    /// </summary>
    private static void look(string path)
    {
        List<UnityEngine.Transform> found = boardObjects(path);
        for (int index = 0; index < found.Count; index++)
        {
            UnityEngine.Transform item = found[index];
            Vector3 forward = item.forward, right = item.right;
            const double degrees = 180.0 / Math.PI;
            double upY = forward.z * right.x - forward.x * right.z;
            var rotation = (x: -Math.Asin(forward.y) * degrees + 0.0, y: (Math.Atan2(forward.x, forward.z) * degrees + 360.0) % 360.0, z: Math.Atan2(right.y, upY) * degrees + 0.0);
            bool? on = item.GetComponent<Camera>()?.enabled ?? item.GetComponent<Renderer>()?.enabled;
            Console.WriteLine(FormattableString.Invariant(
                $"[{index}] {item.name}: active {item.gameObject.GetComponentInChildren<UnityEngine.Transform>() != null}, position ({item.position.x:0.00}, {item.position.y:0.00}, {item.position.z:0.00}), rotation ({rotation.x:0}, {rotation.y:0}, {rotation.z:0})")
                + (on == null ? "" : ", enabled " + on) + (item.GetComponent<TextMesh>() == null ? "" : $", text \"{item.GetComponent<TextMesh>().text}\""));
        }
    }

    /// <summary>The board objects whose path ends with the given names, in the order of the tree.</summary>
    private static List<UnityEngine.Transform> boardObjects(string path)
    {
        string[] names = path.Split('/');
        IEnumerable<UnityEngine.Transform> below(UnityEngine.Transform parent) =>
            parent.Cast<UnityEngine.Transform>().SelectMany(item => below(item).Prepend(item));
        bool named(UnityEngine.Transform item, int i) => i < 0 || item != null && item.name == names[i] && named(item.parent, i - 1);
        List<UnityEngine.Transform> found = below(_creator.transform).Where(item => named(item, names.Length - 1)).ToList();
        return found.Count > 0 ? found : throw new InvalidOperationException("no board object " + path);
    }

    /// <summary>
    /// The screen point of a board object's centre (the one of that index, as `look` counts them),
    /// as the camera that shows it sees it: the GUI camera for the board's GUI, else the tactic
    /// camera.
    /// </summary>
    private static Vector3 onScreen(string path, int index)
    {
        UnityEngine.Transform item = boardObjects(path)[index];
        bool inGui = false;
        for (UnityEngine.Transform above = item; above != null; above = above.parent)
        {
            inGui |= above.GetComponent<CreatorGUI>() != null;
        }
        Camera camera = GameObject.Find(inGui ? "CreatorGUICamCustom" : "TaktikCam").GetComponent<Camera>();
        Vector3 offset = item.position - camera.transform.position, right = camera.transform.right, forward = camera.transform.forward;
        var up = new Vector3(forward.y * right.z - forward.z * right.y, forward.z * right.x - forward.x * right.z, forward.x * right.y - forward.y * right.x);
        Rect pixels = camera.pixelRect;
        float u = (offset.x * right.x + offset.y * right.y + offset.z * right.z) / (camera.orthographicSize * pixels.width / pixels.height);
        float v = (offset.x * up.x + offset.y * up.y + offset.z * up.z) / camera.orthographicSize;
        return new Vector3(pixels.x + (u + 1f) / 2f * pixels.width, pixels.y + (v + 1f) / 2f * pixels.height, 0f);
    }

    /// <summary>
    /// Picks a file in the root view's file dialog as a user does: each folder on the path, by the
    /// name the dialog shows, is selected and expanded, then the file is selected and opened.
    /// </summary>
    private static void openFile(string path)
    {
        var dialog = (OpenFileDialog)_view.Content.FindName("FileDialog");
        if (!dialog.IsVisible)
        {
            throw new InvalidOperationException("the file dialog is not open");
        }
        ItemsControl level = (ItemsControl)dialog.FindName("foldersItem");
        foreach (string name in path.Split('/'))
        {
            List<TreeViewItem> shown = Enumerable.Range(0, level.Items.Count).Select(i => level.Items[i]).OfType<TreeViewItem>().ToList();
            TreeViewItem item = shown.FirstOrDefault(i => ((FileDescription)i.Header).Name == name)
                ?? throw new InvalidOperationException($"no {name}; shown: {string.Join(", ", shown.Select(i => ((FileDescription)i.Header).Name))}");
            item.IsSelected = true;
            item.IsExpanded = ((FileDescription)item.Header).IsDirectory;
            level = item;
        }
        if (!((Button)dialog.FindName("OpenButton")).PerformClick())
        {
            throw new InvalidOperationException("Open is disabled");
        }
    }

    /// <summary>
    /// NAME's DataContext (NAME as find takes it, or a path of names as box takes it), or for NAME.Prop.Prop[i] (with or without a leading @) the object
    /// reached from it through those properties and list indexes.
    /// </summary>
    private static object resolve(string path)
    {
        object value = null;
        string[] parts = path.TrimStart('@').Split('.');
        for (int p = 0; p < parts.Length; p++)
        {
            Match part = Regex.Match(parts[p], p == 0 ? @"^(.+)()$" : @"^([^\[]+)((\[\d+\])*)$");
            if (!part.Success)
            {
                throw new InvalidOperationException("cannot read " + path);
            }
            string name = part.Groups[1].Value;
            value = p == 0 ? ((FrameworkElement)elementAt(name)).DataContext : (value.GetType().GetProperty(name) ?? throw new InvalidOperationException("no property " + name)).GetValue(value);
            foreach (Match index in Regex.Matches(part.Groups[2].Value, @"\d+"))
            {
                value = ((IEnumerable)value).Cast<object>().ElementAt(int.Parse(index.Value));
            }
            if (value == null)
            {
                throw new InvalidOperationException(parts[p] + " is null");
            }
        }
        return value;
    }

    /// <summary>
    /// A view (UserControl) of that class, else the element of that x:Name or class, anywhere in
    /// the tree (the visible one first when there are several).
    /// </summary>
    private static FrameworkElement find(string name)
    {
        List<FrameworkElement> all = walk(_view.Content).OfType<FrameworkElement>().ToList();
        List<FrameworkElement> found = all.Where(e => e is UserControl && e.GetType().Name == name).ToList();
        if (found.Count == 0)
        {
            found = all.Where(e => e.Name == name || e.GetType().Name == name).ToList();
        }
        return found.FirstOrDefault(e => e.IsVisible) ?? found.FirstOrDefault()
            ?? throw new InvalidOperationException("no element " + name);
    }

    /// <summary>
    /// Gives each element that `box` placed its box again, as a layout pass would: an item
    /// container that a list makes anew sits where the old one sat.
    /// </summary>
    private static void layOut()
    {
        foreach (KeyValuePair<string, System.Drawing.RectangleF> box in _boxes)
        {
            try
            {
                elementAt(box.Key).ScreenBox = box.Value;
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    /// <summary>
    /// An element by a path as `tree` names them: a view or element (as find takes it), then [i]
    /// for a list's i-th item container and /Name for the element of that name (or type) inside.
    /// </summary>
    private static UIElement elementAt(string path)
    {
        UIElement current = null;
        foreach (string segment in path.Split('/'))
        {
            Match part = Regex.Match(segment, @"^([^\[]+)((\[\d+\])*)$");
            string name = part.Groups[1].Value;
            current = current == null ? find(name) : walk(current).Skip(1).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name || e.GetType().Name == name)
                ?? throw new InvalidOperationException($"no {name} in {path}");
            foreach (Match index in Regex.Matches(part.Groups[2].Value, @"\d+"))
            {
                var list = (ItemsControl)current;
                int count = VisualTreeHelper.GetChildrenCount(list), i = int.Parse(index.Value);
                current = i < list.Items.Count ? (UIElement)VisualTreeHelper.GetChild(list, count - list.Items.Count + i) : throw new InvalidOperationException($"{name} has {list.Items.Count} items");
            }
        }
        return current;
    }

    private static IEnumerable<DependencyObject> walk(DependencyObject element)
    {
        yield return element;
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            foreach (DependencyObject child in walk(VisualTreeHelper.GetChild(element, i)))
            {
                yield return child;
            }
        }
    }

    private static void printTree(DependencyObject element, int depth)
    {
        var line = new List<string> { new string(' ', depth * 2) + element.GetType().Name };
        if (element is FrameworkElement frameworkElement && !string.IsNullOrEmpty(frameworkElement.Name))
        {
            line.Add("#" + frameworkElement.Name);
        }
        string text = element switch
        {
            TextBlock textBlock => textBlock.Text,
            TextBox textBox => textBox.Text,
            PasswordBox passwordBox => new string('*', passwordBox.Password?.Length ?? 0),
            ContentControl contentControl when contentControl.Content is string content => content,
            _ => null
        };
        if (!string.IsNullOrEmpty(text))
        {
            line.Add("\"" + text + "\"");
        }
        if (element is ToggleButton toggleButton && toggleButton.IsChecked == true)
        {
            line.Add("[checked]");
        }
        if (element is ListBoxItem listBoxItem && listBoxItem.IsSelected)
        {
            line.Add("[selected]");
        }
        if (element is Popup popup && popup.IsOpen)
        {
            line.Add("[open]");
        }
        if (element is UIElement uiElement && uiElement.Visibility != Visibility.Visible)
        {
            line.Add("(" + uiElement.Visibility + ")");
        }
        Console.WriteLine(string.Join(" ", line));
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            printTree(VisualTreeHelper.GetChild(element, i), depth + 1);
        }
    }

    /// <summary>
    /// A list item on one line: its text, or its properties of plain values.
    /// </summary>
    private static string describe(object item)
    {
        if (item == null || item is string || item.GetType().IsPrimitive || item.GetType().IsEnum || item.ToString() != item.GetType().ToString())
        {
            return item?.ToString() ?? "null";
        }
        IEnumerable<string> values = item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(property => property.GetIndexParameters().Length == 0 && (property.PropertyType == typeof(string) || property.PropertyType.IsPrimitive || property.PropertyType.IsEnum
                || Nullable.GetUnderlyingType(property.PropertyType) != null || property.PropertyType == typeof(DateTime)))
            .Select(property => $"{property.Name}={show(() => property.GetValue(item))}");
        return item.GetType().Name + " { " + string.Join(", ", values) + " }";
    }

    private static string show(Func<object> getValue)
    {
        object value;
        try
        {
            value = getValue();
        }
        catch (Exception e)
        {
            return "(" + (e.InnerException ?? e).GetType().Name + ")";
        }
        if (value is System.Collections.ICollection collection)
        {
            return $"{value.GetType().Name} ({collection.Count})";
        }
        return value?.ToString() ?? "null";
    }
}
