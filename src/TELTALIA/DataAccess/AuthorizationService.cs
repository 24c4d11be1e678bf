using System;
using System.Text;
using BestHTTP;
using Microsoft.Extensions.DependencyInjection;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Sends requests with Basic credentials (the e-mail and the password hash) and the application
    /// version header. A 401 makes it authorise again (/app/sc/4/authorize) and send the request once
    /// more; a 403 means the user no longer exists, and the user is logged out.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IHCVApplication _application;
        private readonly IUserManager _userManager;
        private readonly IServiceProvider _serviceProvider;
        private readonly string _email;
        private readonly string _password;
        private bool _logOutRequested;

        /// <summary>
        /// The session's authorisation: the credentials are read from the user settings when a
        /// request is sent, so the anonymous login scope, which has no settings, can still create it.
        /// </summary>
        public AuthorizationService(IHCVApplication application, IUserManager userManager, IServiceProvider serviceProvider)
        {
            _application = application;
            _userManager = userManager;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// An authorisation with the given credentials, used to verify them; it logs nobody out.
        /// </summary>
        public AuthorizationService(IHCVApplication application, string email, string password)
        {
            _application = application;
            _email = email;
            _password = password;
        }

        public void AuthorizeAndSendRequest(HTTPRequest request, Action<AuthorizationResult> onFail)
        {
            var email = _email;
            var password = _password;
            if (_serviceProvider != null)
            {
                var userSettings = _serviceProvider.GetRequiredService<IUserSettings>();
                email = userSettings.Email;
                password = userSettings.Password;
            }

            addHeaders(request, email, password);
            var callback = request.Callback;
            send(request, callback, () => authorize(email, password, () => send(request, callback, null), onFail));
        }

        /// <summary>
        /// Sends the request; on a 401, onUnauthorized runs in place of the callback when it is given.
        /// </summary>
        private void send(HTTPRequest request, OnRequestFinishedDelegate callback, Action onUnauthorized)
        {
            request.Callback = (req, resp) =>
            {
                if (resp != null && resp.StatusCode == 401 && onUnauthorized != null)
                {
                    onUnauthorized();
                    return;
                }

                callback?.Invoke(req, resp);

                if (resp != null && resp.StatusCode == 403 && _userManager != null && !_logOutRequested)
                {
                    _logOutRequested = true;
                    _userManager.RequestLogOut();
                }
            };
            request.Send();
        }

        private void authorize(string email, string password, Action onSuccess, Action<AuthorizationResult> onFail)
        {
            var request = new HTTPRequest(new Uri(_application.ServerURL + "/app/sc/4/authorize"), HTTPMethods.Post, (req, resp) =>
            {
                if (resp != null && resp.IsSuccess)
                {
                    onSuccess();
                }
                else
                {
                    onFail?.Invoke(new AuthorizationResult()
                    {
                        StatusCode = resp?.StatusCode ?? 503,
                        Message = resp?.Message ?? "No internet connection."
                    });
                }
            });
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes("{}");
            addHeaders(request, email, password);
            request.Send();
        }

        private void addHeaders(HTTPRequest request, string email, string password)
        {
            request.SetHeader("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(email + ":" + password)));
            request.SetHeader(Const.ApplicationVersionHeaderName, _application.ApplicationVersion);
        }
    }
}
