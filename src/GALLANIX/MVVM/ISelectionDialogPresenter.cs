/*
 * Contract for picking one item from a list, labeled through displayName, with optional complete
 * and cancel callbacks.
 */
using System;
using System.Collections.Generic;

namespace GALLANIX.MVVM
{
    public interface ISelectionDialogPresenter
    {
        void Show<T>(string title, T selectedItem, List<T> items, Func<T, string> displayName, Action<T> onComplete = null, Action onCancel = null);
    }
}
