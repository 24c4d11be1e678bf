/*
 * Contract for warning dialogs in plain and translated forms, where every form is available bare,
 * with a canExit flag, with a discard callback, or with both, plus Close. ShowTranslated takes
 * keys to look up rather than finished text, as its first overload's titleKey and messageKey
 * parameters show.
 */
using System;

namespace GALLANIX.MVVM
{
    public interface IWarningDialogPresenter
    {
        void Show(string title, string text);
        void ShowTranslated(string titleKey, string messageKey);
        void Show(string title, string text, bool canExit);
        void ShowTranslated(string title, string text, bool canExit);
        void Show(string title, string message, Action discard);
        void ShowTranslated(string title, string message, Action discard);
        void Show(string title, string text, Action discard, bool canExit);
        void ShowTranslated(string title, string text, Action discard, bool canExit);

        void Close();
    }
}
