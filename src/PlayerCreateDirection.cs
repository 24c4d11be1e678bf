/// <summary>
/// Direction in which a player is created: left, right, up, down, or none.
/// </summary>
public enum PlayerCreateDirection { LEFT, RIGHT, UP, DOWN, NONE };
