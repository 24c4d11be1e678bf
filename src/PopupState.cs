/// <summary>
/// Which popup is open, from exit and edit dialogs to resize help, or OFF.
/// </summary>
public enum PopupState { EXIT_CREATOR, EDIT_TAC_VIEW, DRAW_MODE, LOADING_VIDEO, RESIZING_WINDOW, RESIZE_HELP_NARROW, RESIZE_HELP_WIDE, OFF };
