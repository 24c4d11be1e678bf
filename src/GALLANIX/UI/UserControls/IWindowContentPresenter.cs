/*
 * Contract for opening a window with given content and closing it.
 */
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    public interface IWindowContentPresenter
    {
        void Open(object content);
        void Close();
    }
}
