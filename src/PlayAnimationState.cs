/// <summary>
/// States while playing an animation, including player selection from tactic or tribune camera,
/// zoom, pause, slider movement and freeze.
/// </summary>
public enum PlayAnimationState
{
    PLAY,
    SELECT_PLAYER_FROM_TACTIC_CAM,
    SELECT_PLAYER_FROM_TRIBUNE_CAM,
    SELECT_PLAYER_FOR_PATHS,
    ZOOM_VIEW,
    PAUSE,
    SLIDER_MOVE,
    START,
    END,
    INTERACTION_FREEZE
}
