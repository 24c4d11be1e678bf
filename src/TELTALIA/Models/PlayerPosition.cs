namespace TELTALIA.Models
{
    /// <summary>
    /// The six positions of a line of the lineup.
    /// </summary>
    public enum PlayerPosition
    {
        Goaltender,
        LeftDefender,
        RightDefender,
        LeftWing,
        Center,
        RightWing
    }
}
