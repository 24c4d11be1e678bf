namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Why changing the password failed.
    /// </summary>
    public enum ChangePasswordError
    {
        UnknownError,
        InvalidPassword,
        UserDoesNotExists
    }
}
