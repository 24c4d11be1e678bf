/// <summary>
/// Three speed levels: slow, medium and fast.
/// </summary>
public enum SpeedSetting { SLOW, MEDIUM, FAST};
