// Stand-in for the NoesisGUI Unity plugin's NoesisView component: it holds the root element
// loaded from a XAML file. Nothing is rendered.
using Noesis;

/// <summary>
/// The UI root on a Unity object. The host sets XamlPath and calls LoadXaml, as the scene would.
/// </summary>
public class NoesisView : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The root XAML file, relative to the application's base directory.
    /// </summary>
    public string XamlPath;

    public FrameworkElement Content { get; private set; }

    /// <summary>
    /// Loads XamlPath as Content and makes it a loaded tree (raising Loaded through it). A
    /// previous Content is unloaded first.
    /// </summary>
    public void LoadXaml()
    {
        Content?.SetLoaded(false);
        Content = (FrameworkElement)GUI.LoadXaml(XamlPath);
        Content.SetLoaded(true);
    }
}
