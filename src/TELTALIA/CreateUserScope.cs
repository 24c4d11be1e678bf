/*
 * Passes log-in and log-out requests on to callbacks that the constructor's caller supplies, and
 * groups one user's service provider, settings and authorization service into a single disposable
 * scope. UserManager keeps no state beyond its two delegates. Disposing a UserScope ends the
 * provider's lifetime.
 */
using TELTALIA.DataAccess;
using Microsoft.Extensions.DependencyInjection;

namespace TELTALIA
{
    public class UserManager : IUserManager
    {
        private readonly System.Action<XMLUserSettings> logInHandler;
        private readonly System.Action logOutHandler;

        public UserManager(
            System.Action<XMLUserSettings> logInHandler,
            System.Action logOutHandler)
        {
            this.logInHandler = logInHandler;
            this.logOutHandler = logOutHandler;
        }

        public void RequestLogIn(XMLUserSettings userData)
        {
            // The settings object is handed to the callback unchanged. A null handler given to the
            // constructor makes this call throw NullReferenceException.
            logInHandler.Invoke(userData);
        }

        public void RequestLogOut()
        {
            logOutHandler.Invoke();
        }
    }

    public class UserScope : System.IDisposable
    {
        public ServiceProvider ServiceProvider { get; }
        public XMLUserSettings UserSettings { get; }
        public AuthorizationService AuthorizationService { get; }

        public UserScope(
            ServiceProvider serviceProvider,
            XMLUserSettings userSettings,
            AuthorizationService authorizationService)
        {
            ServiceProvider = serviceProvider;
            UserSettings = userSettings;
            AuthorizationService = authorizationService;
        }

        public void Dispose()
        {
            // Only the service provider is disposed here. UserSettings and AuthorizationService
            // are not disposed by this method.
            ServiceProvider.Dispose();
        }
    }
}
