/// <summary>
/// Gesture being tracked: none, drag, or zoom.
/// </summary>
public enum iPhoneGesture { NONE, DRAG, ZOOM };
