/// <summary>
/// Free drawing states: waiting for input, drawing, erasing, or none.
/// </summary>
public enum FreeDrawingState{ WAITING_FOR_INPUT, DRAWING_STARTED, ERASOR_STARTED, NONE}
