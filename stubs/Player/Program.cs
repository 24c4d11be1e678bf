// Stand-in for the Unity player and the scene that hosts App: the root object with its NoesisView
// (the root XAML), DragDropManager and App with its serialized fields, then the frames. Standard
// input stands in for screen, mouse and keyboard; the commands are listed in README.md.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Input;
using Noesis;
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
            PlayerLoop.RunFrame();
            Thread.Sleep(PlayerLoop.FrameMilliseconds);
        }
        return 0;
    }

    /// <summary>
    /// The board's part of the scene that App.Start reaches through CreatorControl: the objects its
    /// Awake finds by path and the references the scene sets. The board is off until a scene opens.
    /// </summary>
    private static void buildCreator(bool mobile)
    {
        var creator = new GameObject("CREATOR");
        creator.SetActive(false);
        var control = creator.AddComponent<CreatorControl>();
        control.StartWithCreator = false;
        control.MobileVersion = mobile;
        creator.AddComponent<LanguageSetter>();
        creator.AddComponent<AudioSource>();
        creator.AddComponent<AspectRatioController>();
        child(creator, "Spielfeld").AddComponent<SpielfeldLogik>();
        child(creator, "Spielfeld/Leinwand");
        foreach (string path in new[] { "Sports/Eishockey", "Sports/Inline", "Sports/Ringette", "Sports/Soccer", "Floors/Ice", "Floors/Rubber", "Floors/Gras" })
        {
            child(creator, "StadionAlles/" + path);
        }
        GameObject gui = child(creator, "GUI");
        var creatorGui = gui.AddComponent<CreatorGUI>();
        creatorGui.Logo = child(gui, "Logo");
        creatorGui.Sponsoren = child(gui, "Sponsoren");
        foreach (string net in new[] { "LeftUp", "LeftMiddle", "LeftDown", "RightUp", "RightMiddle", "RightDown" })
        {
            child(creator, "StadionAlles/Konstruktion/NetzKonstruktionen/Netz_" + net).AddComponent<MeshRenderer>();
        }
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
        tacticCamera.AddComponent<TaktikKamera>();
        GameObject tribuneCamera = child(creator, "Kameras/TribuneCam");
        tribuneCamera.AddComponent<Camera>();
        tribuneCamera.AddComponent<TribuneKamera>();
        gui.AddComponent<PlayAnimationLogic>();
        gui.AddComponent<PlayVideoLogic>();
        string mode = mobile ? "MOBILE/" : "NORMAL/";
        foreach (string playbar in new[] { "DRILL/PLAY_ANIMATION/PLAYBAR/", "VIDEO/PLAY_VIDEO/PLAYBAR/" })
        {
            child(gui, mode + playbar + "TimeLine").AddComponent<TimeLine>();
            child(gui, mode + playbar + "PlayTime/Text").AddComponent<TextMesh>();
        }
        creator.SetActive(true);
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
    /// NAME's DataContext, or for NAME.Prop.Prop[i] (with or without a leading @) the object
    /// reached from it through those properties and list indexes.
    /// </summary>
    private static object resolve(string path)
    {
        object value = null;
        string[] parts = path.TrimStart('@').Split('.');
        for (int p = 0; p < parts.Length; p++)
        {
            Match part = Regex.Match(parts[p], @"^([^\[]+)((\[\d+\])*)$");
            if (!part.Success)
            {
                throw new InvalidOperationException("cannot read " + path);
            }
            string name = part.Groups[1].Value;
            value = p == 0 ? find(name).DataContext : (value.GetType().GetProperty(name) ?? throw new InvalidOperationException("no property " + name)).GetValue(value);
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
