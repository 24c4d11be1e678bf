namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Why the request for a new password failed.
    /// </summary>
    public enum ForgotPasswordError
    {
        UnknownError,
        UserDoesNotExists
    }
}
