/// <summary>
/// Video play button modes, with the same members in the same order as PlayButtonMode.
/// </summary>
public enum PlayVideoButtonMode { PLAY, PAUSE, REWIND, RECORD_READY, RECORDING };
