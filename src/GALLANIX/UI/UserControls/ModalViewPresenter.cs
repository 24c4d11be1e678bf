using GALLANIX.MVVM;
using Noesis;

namespace GALLANIX.UI.UserControls
{
    /// <summary>
    /// Shows views over the others in the given panel; the last one shown is on top.
    /// </summary>
    public class ModalViewPresenter : IModalViewPresenter
    {
        private readonly Panel _container;

        public ModalViewPresenter(Panel container)
        {
            _container = container;
        }

        public void Show(FrameworkElement view)
        {
            _container.Children.Add(view);
        }

        public void Remove(FrameworkElement view)
        {
            _container.Children.Remove(view);
        }
    }
}
