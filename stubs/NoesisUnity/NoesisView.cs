// Stand-in for the NoesisGUI Unity plugin's NoesisView component: it holds the root element
// loaded from a XAML file and hands the host's mouse to it. Nothing is rendered.
using Noesis;
using UnityEngine;

/// <summary>
/// The UI root on a Unity object. The host sets XamlPath and calls LoadXaml, as the scene would.
/// </summary>
public class NoesisView : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The root XAML file, relative to the application's base directory.
    /// </summary>
    public string XamlPath;

    private Vector3 _mouse;
    private bool _held;

    public FrameworkElement Content { get; private set; }

    /// <summary>
    /// Loads XamlPath as Content and makes it a loaded tree (raising Loaded through it). A
    /// previous Content is unloaded first.
    /// </summary>
    public void LoadXaml()
    {
        Content?.SetLoaded(false);
        Content = (FrameworkElement)Noesis.GUI.LoadXaml(XamlPath);
        Content.SetLoaded(true);
    }

    /// <summary>
    /// Each frame, a press, a move and a release of the mouse become the Preview event and then
    /// the bubbling one, on the element that holds the mouse capture or else the one under the
    /// pointer (none while nothing with a box is there).
    /// </summary>
    private void Update()
    {
        if (Content == null)
        {
            return;
        }
        var point = new Point(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (Input.GetMouseButtonDown(0))
        {
            _held = true;
            raise(UIElement.PreviewMouseDownEvent, UIElement.MouseDownEvent, point, true);
        }
        if (!Input.mousePosition.Equals(_mouse))
        {
            _mouse = Input.mousePosition;
            raise(UIElement.PreviewMouseMoveEvent, UIElement.MouseMoveEvent, point, false);
        }
        if (Input.GetMouseButtonUp(0))
        {
            _held = false;
            raise(UIElement.PreviewMouseUpEvent, UIElement.MouseUpEvent, point, true);
        }
    }

    private void raise(RoutedEvent preview, RoutedEvent bubble, Point point, bool button)
    {
        UIElement target = UIElement.MouseCaptured ?? VisualTreeHelper.Hit(Content, point);
        if (target == null)
        {
            return;
        }
        MouseButtonState left = _held ? MouseButtonState.Pressed : MouseButtonState.Released;
        MouseEventArgs args(RoutedEvent routedEvent) => button ? new MouseButtonEventArgs(routedEvent, point, left) : new MouseEventArgs(routedEvent, point, left);
        MouseEventArgs previewArgs = args(preview);
        target.RaiseEvent(previewArgs);
        if (!previewArgs.Handled)
        {
            target.RaiseEvent(args(bubble));
        }
    }
}
