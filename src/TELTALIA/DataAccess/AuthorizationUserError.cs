namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Why verifying the credentials failed.
    /// </summary>
    public enum AuthorizationUserError
    {
        UnknownError,
        InvalidPassword,
        InvalidEmail,
        ApplicationAlreadyInUse,
        DeviceAlreadyRegistered,
        AccountExpired
    }
}
