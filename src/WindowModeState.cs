/// <summary>
/// Window mode: default, being resized, or off.
/// </summary>
public enum WindowModeState { DEFAULT, RESIZING, OFF }
