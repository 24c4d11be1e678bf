/// <summary>
/// Whether the timeline is currently touched or not.
/// </summary>
public enum TimeLineState { NOT_TOUCHED, TOUCHED };
