/*
 * Progress UI contract: either run an action that receives a cancellation token, a string progress
 * sink and an Action, or show, update and close the display step by step.
 */
using System;
using UnityEngine;

namespace GALLANIX.MVVM
{
    public interface IProgressPresenter
    {
        void Show(ProgresPresenterOptions option, Action<CancelationToken, IProgress<string>, Action> action);
        void Show(string title, string initialText);
        void Close();
        void ReportProgress(string text);
    }
}
