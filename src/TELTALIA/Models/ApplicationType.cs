namespace TELTALIA.Models
{
    /// <summary>
    /// The edition a user account is for.
    /// </summary>
    public enum ApplicationType
    {
        None,
        Coach,
        Player
    }
}
