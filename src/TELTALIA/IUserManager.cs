namespace TELTALIA
{
    /// <summary>
    /// Signs a user in or out of the application.
    /// </summary>
    public interface IUserManager
    {
        void RequestLogIn(XMLUserSettings userData);

        void RequestLogOut();
    }
}
