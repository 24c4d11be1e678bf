/// <summary>
/// Sports offered: ice hockey, inline, ringette and soccer.
/// </summary>
public enum Sportmode { EISHOCKEY, INLINE, RINGETTE, SOCCER };
