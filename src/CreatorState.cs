/// <summary>
/// Modes of the creator, from object creation and recording through player and video modes, plus
/// OFF.
/// </summary>
public enum CreatorState
{
    OBJECT_CREATOR,
    RECORD_ACTION,
    PLAY_ANIMATION,
    PLAYER,
    MOBILE_PLAYER,
    VIDEO_OBJECTS,
    VIDEO_TIMINGS,
    PLAY_VIDEO,
    VIDEO_PLAYER,
    MOBILE_VIDEO_PLAYER,
    OFF
}
