/*
 * Base for these user controls. The constructor hooks Initialized, Loaded and Unloaded to the
 * virtual OnInitialized, OnLoaded and OnUnloaded through WeakEventHandler wrappers, so subclasses
 * override those methods rather than subscribing.
 */
using Noesis;

namespace GALLANIX.UI.UserControls
{
    public abstract class NoesisUserControl : UserControl
    {
        public NoesisUserControl()
        {
            Initialized += new EventHandler(new WeakEventHandler<object, EventArgs>(OnInitialized).Handler);
            Loaded += new RoutedEventHandler(new WeakEventHandler<object, RoutedEventArgs>(OnLoaded).Handler);
            Unloaded += new RoutedEventHandler(new WeakEventHandler<object, RoutedEventArgs>(OnUnloaded).Handler);
        }

        protected virtual void OnInitialized(object sender, EventArgs args)
        {
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs args)
        {
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs args)
        {
        }
    }
}
