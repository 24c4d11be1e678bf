namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Why registering a user failed.
    /// </summary>
    public enum UserRegistrationError
    {
        UnknownError,
        InvalidEmail,
        UserAlreadyExists
    }
}
