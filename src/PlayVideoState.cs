/// <summary>
/// Video playback states: those of PlayAnimationState without its three player-selection states,
/// plus LOADING.
/// </summary>
public enum PlayVideoState
{
    PLAY,
    ZOOM_VIEW,
    PAUSE,
    SLIDER_MOVE,
    START,
    END,
    INTERACTION_FREEZE,
    LOADING
}
