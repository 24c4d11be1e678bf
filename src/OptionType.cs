/// <summary>
/// Option kinds: remove, turning left or right, four shot types, and fading on or off.
/// </summary>
public enum OptionType { REMOVE, LEFT_TURN, RIGHT_TURN, SLAP, WRIST, SNAP, BACKHAND, FADE_ON, FADE_OFF };
