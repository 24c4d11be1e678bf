/*
 * Turns a given content control into an overlay host. The constructor gives it the overlay brush
 * and a centered inner content slot; Open shows the container with the given content, and Close
 * hides it and clears the slot.
 */
using Noesis;

namespace GALLANIX.UI.UserControls
{
    public class WindowContentPresenter : IWindowContentPresenter
    {
        private ContentControl _windowContainer;
        private ContentControl _windowContent;

        public WindowContentPresenter(ContentControl container)
        {
            _windowContainer = container;
            container.Background = container.FindResource("ScreenOverlayBrush") as SolidColorBrush;

            _windowContent = new ContentControl();
            _windowContent.HorizontalAlignment = HorizontalAlignment.Center;
            _windowContent.VerticalAlignment = VerticalAlignment.Center;

            // The inner control stays the container's content for its whole lifetime; only its own
            // Content changes between Open and Close.
            container.Content = _windowContent;
        }

        public void Open(object content)
        {
            _windowContainer.Visibility = Visibility.Visible;
            _windowContent.Content = content;
        }

        public void Close()
        {
            _windowContainer.Visibility = Visibility.Collapsed;
            _windowContent.Content = null;
        }
    }
}
