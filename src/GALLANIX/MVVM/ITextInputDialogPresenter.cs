/*
 * Contract for a text input dialog, set up either by message and callbacks or by an options
 * object.
 */
using System;

namespace GALLANIX.MVVM
{
    public interface ITextInputDialogPresenter
    {
        void Show(string message, Action<string> onComplete, Action onCancel = null);
        void Show(TextInputDialogOptions options);
    }
}
