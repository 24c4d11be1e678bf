/// <summary>
/// Play button modes: play, pause, rewind, ready to record, and recording.
/// </summary>
public enum PlayButtonMode { PLAY, PAUSE, REWIND, RECORD_READY, RECORDING };
