/// <summary>
/// Mouse input events: none, zoom, click start and finish, hold, and drag.
/// </summary>
public enum MouseEvent { NOTHING, ZOOM, CLICK_STARTED, CLICK_FINISHED, HOLD, DRAG };
