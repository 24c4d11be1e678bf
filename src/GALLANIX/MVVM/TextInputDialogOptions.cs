namespace GALLANIX.MVVM
{
    /// <summary>
    /// What ITextInputDialogPresenter.Show displays: a title, an optional message and the two
    /// buttons (left confirms with the typed text, right cancels).
    /// </summary>
    public class TextInputDialogOptions
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public CommandDescription<string> LeftCommandDescription { get; set; }
        public CommandDescription<string> RightCommandDescription { get; set; }
    }
}
