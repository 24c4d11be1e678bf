namespace TELTALIA.Models
{
    /// <summary>
    /// Whether a player of the roster can be, or has been, invited to the app.
    /// </summary>
    public enum UserStatus
    {
        None,
        CanBeInvited,
        Invited,
        ExistingUser,
        InvalidEmail
    }
}
