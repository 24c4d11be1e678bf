/*
 * Contract for a dialog with two buttons; the right-button and discard callbacks are optional and
 * default to null.
 */
using System;
using UnityEngine;

namespace GALLANIX.MVVM
{
    public interface IOptionDialogPresenter
    {
        void Show(string title, string message, string leftButtonText, string rightButtonText, Action leftButtonClick, Action rightButtonClick = null, Action discard = null);
    }
}
