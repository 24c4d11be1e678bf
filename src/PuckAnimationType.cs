/// <summary>
/// How the puck moves: still, passed, shot, or dumped.
/// </summary>
public enum PuckAnimationType { STILL, PASS, SHOT, DUMP }
