// Stand-in for NoesisGUI's Noesis.GUI entry points: loading XAML into a component, the
// application resources and the software keyboard callback.
namespace Noesis
{
    /// <summary>
    /// Called when a text element gains (open) or loses the keyboard focus.
    /// </summary>
    public delegate void SoftwareKeyboardCallback(UIElement focused, bool open);

    /// <summary>
    /// XAML loading and global UI settings.
    /// </summary>
    public static class GUI
    {
        internal static SoftwareKeyboardCallback SoftwareKeyboard { get; private set; }

        /// <summary>
        /// Fills component with the XAML file at xamlPath (relative to the application's base
        /// directory): the root element's attributes set its properties, its content becomes the
        /// component's content, and x:Name names become findable through FindName. Raises
        /// Initialized before it returns.
        /// </summary>
        public static void LoadComponent(object component, string xamlPath)
        {
            XamlLoader.Load(component, xamlPath);
        }

        /// <summary>
        /// Creates the root element of the XAML file at xamlPath, with its tree. For the host.
        /// </summary>
        public static object LoadXaml(string xamlPath)
        {
            return XamlLoader.Load(null, xamlPath);
        }

        public static void SetSoftwareKeyboardCallback(SoftwareKeyboardCallback callback)
        {
            SoftwareKeyboard = callback;
        }
    }
}
