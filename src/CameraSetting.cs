/// <summary>
/// Named camera setups for period, half-ice, mobile landscape and video views.
/// </summary>
public enum CameraSetting
{
   DEFAULT,
   PERIOD_DEF,
   PERIOD_NEUT,
   PERIOD_OFF,
   HALF_ICE_DEF,
   HALF_ICE_OFF,
   MOBILE_LANDSCAPE,
   VIDEO_CREATOR,
   VIDEO_PLAYER
}
