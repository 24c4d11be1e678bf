// Stand-in for the NoesisGUI Unity plugin's NoesisUnity class: XAML loading by the code-behind's
// file name, and the on-screen keyboards (nothing is shown here).
using System.Runtime.CompilerServices;
using Noesis;

/// <summary>
/// Unity-side helpers of the UI middleware.
/// </summary>
public static class NoesisUnity
{
    /// <summary>
    /// Loads the XAML that sits beside the calling code-behind file: "View.xaml.cs" (or
    /// "View.cs") loads "View.xaml".
    /// </summary>
    public static void LoadComponent(object component, [CallerFilePath] string filename = "")
    {
        string xaml = filename.EndsWith(".xaml.cs") ? filename.Substring(0, filename.Length - 3) : System.IO.Path.ChangeExtension(filename, ".xaml");
        GUI.LoadComponent(component, xaml);
    }

    /// <summary>
    /// The touch screen keyboard.
    /// </summary>
    public static class TouchKeyboard
    {
        public static void Open(UIElement focused)
        {
        }

        public static void Close()
        {
        }
    }

    /// <summary>
    /// The input method editor.
    /// </summary>
    public static class IME
    {
        public static void Open(UIElement focused)
        {
        }

        public static void Close()
        {
        }
    }
}
