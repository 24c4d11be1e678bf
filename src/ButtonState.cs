/// <summary>
/// Input states a button can be in, from press and hold to release and selection.
/// </summary>
public enum ButtonState { NONE, DOWN, HOLD, HOLD_OUT, UP, SELECT };
