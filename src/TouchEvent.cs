/// <summary>
/// Touch gestures: single, double and triple taps, release, hold, drag, zoom, a pass gesture and a
/// rotation gesture.
/// </summary>
public enum TouchEvent { NOTHING, TAP, TAP_RELEASED, DOUBLE_TAP, TRIPPLE_TAP, HOLD, DRAG, ZOOM, PASS_GESTE, DREH_GESTE};
