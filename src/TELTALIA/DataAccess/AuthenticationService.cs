using System;
using System.Text;
using BestHTTP;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TELTALIA.Models;
using UnityEngine;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Signs in, registers and resets passwords. These calls need no signed-in user, so the service
    /// also works in the anonymous login scope.
    /// </summary>
    public class AuthenticationService
    {
        private readonly IHCVApplication _application;
        private readonly ILogger _logger;

        public AuthenticationService(IHCVApplication application, ILogger logger)
        {
            _application = application;
            _logger = logger;
        }

        /// <summary>
        /// Verifies the e-mail and password hash, which are sent as the request's credentials.
        /// </summary>
        public void VerifyCredentials(string email, string password, string sessionId, RuntimePlatform platform, bool validateDevices, Action<AuthorizationResponseData> onSuccess, Action<AuthorizationUserError> onFail)
        {
            var accountManagmentService = new AccountManagmentService(new AuthorizationService(_application, email, password), _application, _logger);
            accountManagmentService.VerifyCredentials(sessionId, platform, validateDevices, onSuccess, onFail);
        }

        /// <summary>
        /// A coach registers as "COACH LIMITED", with no licence; onSuccess gets the new user id.
        /// </summary>
        public void RegisterUser(string email, string password, ApplicationType applicationType, Action<int> onSuccess, Action<UserRegistrationError> onFail)
        {
            var body = JsonConvert.SerializeObject(new
            {
                email = email,
                password = password,
                applicationType = applicationType == ApplicationType.Coach ? "COACH LIMITED" : "PLAYER"
            });
            var request = new HTTPRequest(new Uri(_application.ServerURL + "/app/user/register"), HTTPMethods.Post, (req, resp) =>
            {
                if (resp != null && resp.IsSuccess)
                {
                    onSuccess?.Invoke((int)JToken.Parse(resp.DataAsText)["userId"]);
                    return;
                }

                var errorCode = UserRegistrationError.UnknownError;
                if (resp?.StatusCode == 400) errorCode = UserRegistrationError.InvalidEmail;
                if (resp?.StatusCode == 409) errorCode = UserRegistrationError.UserAlreadyExists;
                onFail?.Invoke(errorCode);
            });
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(body);
            request.Send();
        }

        /// <summary>
        /// Asks the server to send the user an e-mail to reset the password; onSuccess gets the
        /// server's message.
        /// </summary>
        public void ForgotPassword(string email, Action<string> onSuccess, Action<ForgotPasswordError> onFail)
        {
            var request = new HTTPRequest(new Uri(_application.ServerURL + "/app/user/password/forgot"), HTTPMethods.Post, (req, resp) =>
            {
                if (resp != null && resp.IsSuccess)
                {
                    onSuccess?.Invoke(resp.DataAsText);
                    return;
                }

                onFail?.Invoke(resp?.StatusCode == 404 ? ForgotPasswordError.UserDoesNotExists : ForgotPasswordError.UnknownError);
            });
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { email = email }));
            request.Send();
        }
    }
}
