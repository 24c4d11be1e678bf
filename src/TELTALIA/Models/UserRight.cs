namespace TELTALIA.Models
{
    /// <summary>
    /// What a user may do: a coach with a running licence, a coach whose licence is absent or past, or a player.
    /// </summary>
    public enum UserRight
    {
        Coach,
        ExpiredCoach,
        Player
    }
}
