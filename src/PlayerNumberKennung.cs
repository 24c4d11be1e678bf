/// <summary>
/// Role labels a player can wear instead of a jersey number. They are stored as negative values
/// in Spieler_DataModel.Nummer, where positive values are jersey numbers and 0 is no label.
/// </summary>
public enum PlayerNumberKennung : short
{
    CAPTAIN = -1,
    ASSISTENT_CAPTAIN_LEFT = -2,
    ASSISTENT_CAPTAIN_RIGHT = -3,
    STURM_LEFT = -4,
    STURM_RIGHT = -5,
    DEFENCE_LEFT = -6,
    DEFENCE_RIGHT = -7,
    GOALIE = -8,
    FORWARD = -9,
    DEFENCEMAN = -10
}
