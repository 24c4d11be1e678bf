using System;

namespace GALLANIX.MVVM
{
    /// <summary>
    /// One button of a dialog: its caption, whether it is drawn highlighted, and the action run
    /// with the dialog's result when it is pressed.
    /// </summary>
    public class CommandDescription<T>
    {
        public string Text { get; set; }
        public bool Highlight { get; set; }
        public Action<T> Command { get; set; }
    }
}
