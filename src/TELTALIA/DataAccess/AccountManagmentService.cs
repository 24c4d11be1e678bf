/*
 * Wraps the server's account endpoints behind callback-based methods: verifying credentials for a
 * device, unregistering a device, changing a password and deleting the user. Each method builds a
 * BestHTTP request against the server URL captured at construction. The request's completion
 * handler maps a null response, a success or an HTTP status code onto the caller's onSuccess or
 * onFail. Requests are not sent directly but handed to the authorization service with a second
 * callback, which reports the AuthorizationResult through onFail. Each operation has its own error
 * enum, so the same status code means different things in different methods.
 */
using System;
using System.Text;
using BestHTTP;
using TELTALIA.Models.Mappers;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UnityEngine;

namespace TELTALIA.DataAccess
{
    public class AccountManagmentService
    {
        private IAuthorizationService _authorizationService;
        private ILogger _logger;
        private string _serverUrl;
        /// <summary>
        /// Joins the server URL and registrationPath with no separator, so a server URL with no
        /// trailing slash gives that URL followed by "/sc/2".
        /// </summary>
        public string APIUrl => _serverUrl + registrationPath;
        
        /// <summary>
        /// Public and mutable; APIUrl, UnregisterDevice and ChangePassword read it at call time,
        /// and the last two put "/app" in front of it.
        /// </summary>
        public string registrationPath = "/sc/2";
        
        public AccountManagmentService(IAuthorizationService authorizationService, IHCVApplication application, ILogger logger)
        {
            _authorizationService = authorizationService;
            _logger = logger;
            // The URL string is read once here, so a later change to application.ServerURL does
            // not reach requests built by this instance.
            _serverUrl = application.ServerURL;
        }

        /// <summary>
        /// Posts the device id, a platform name from GetRuntimePlatform and the validateDevices
        /// flag as JSON to /app/sc/4/authorize. On success the body text is parsed with
        /// AuthorizationResponseDataMapper.FromJson before onSuccess is called.
        /// </summary>
        public void VerifyCredentials(string deviceId, RuntimePlatform platform, bool validateDevices, Action<AuthorizationResponseData> onSuccess, Action<AuthorizationUserError> onFail)
        {
            string body = JsonConvert.SerializeObject(new
            {
                email = "",
                password = "",
                deviceId = deviceId,
                operatingSystem = GetRuntimePlatform(platform),
                validateDevices = validateDevices
            });
            var url = _serverUrl + "/app/sc/4/authorize";
            HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) =>
            {
                _logger.LogTrace("Headers from reqeust to " + url + ": " + req.DumpHeaders());
                // A missing response, such as when no connection is made, is reported as
                // UnknownError rather than a distinct network error.
                if (resp == null)
                {
                    _logger.LogTrace("Response from " + url + " is null");
                    onFail?.Invoke(AuthorizationUserError.UnknownError);
                }
                else
                {
                    _logger.LogTrace("Response from " + url + ": " + resp.DataAsText);
                    if (resp.IsSuccess)
                        onSuccess?.Invoke(AuthorizationResponseDataMapper.FromJson(resp.DataAsText));
                    else
                    {
                        // The checks are independent but the codes are distinct, so at most one of
                        // them applies. 400 maps to InvalidPassword, 404 to InvalidEmail, 406 to
                        // ApplicationAlreadyInUse, 409 to DeviceAlreadyRegistered and 417 to
                        // AccountExpired. Any other code, for example 500, stays UnknownError.
                        if (onFail != null)
                        {
                            _logger.LogTrace($"Response from {url}: {resp.StatusCode}");
                            AuthorizationUserError errorCode = AuthorizationUserError.UnknownError;
                            if (resp.StatusCode == 400) errorCode = AuthorizationUserError.InvalidPassword;
                            if (resp.StatusCode == 404) errorCode = AuthorizationUserError.InvalidEmail;
                            if (resp.StatusCode == 406) errorCode = AuthorizationUserError.ApplicationAlreadyInUse;
                            if (resp.StatusCode == 409) errorCode = AuthorizationUserError.DeviceAlreadyRegistered;
                            if (resp.StatusCode == 417) errorCode = AuthorizationUserError.AccountExpired;
                            
                            onFail.Invoke(errorCode);
                        }
                    }
                }
            });
            // Sets the method to Post again, matching the constructor argument, and sends the
            // serialized body as UTF-8 bytes with a JSON content type.
            request.MethodType = HTTPMethods.Post;
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(body);
            
            // Maps the authorization result's status: 400 becomes InvalidPassword and every other
            // status becomes UnknownError.
            _authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                if (result.StatusCode == 400)
                    onFail.Invoke(AuthorizationUserError.InvalidPassword);
                else
                    onFail.Invoke(AuthorizationUserError.UnknownError);
            });
        }
        
        /// <summary>
        /// Posts the device id and platform name to /app + registrationPath + /unregister/device,
        /// with the JSON body assembled by string concatenation.
        /// </summary>
        public void UnregisterDevice(string deviceId, RuntimePlatform platform, Action onSuccess, Action<UnregisterDeviceError, string> onFail)
        {
            var body =
                "{\"deviceId\":\"" + deviceId + "\",\n" +
                "\"operatingSystem\":\"" + GetRuntimePlatform(platform) + "\"}";
            
             
            HTTPRequest request = new HTTPRequest(new Uri(_serverUrl + "/app" + registrationPath + "/unregister/device"), HTTPMethods.Post, (req, resp) =>
            {
                // Unlike VerifyCredentials, a missing response is reported here as
                // NoInternetConnection, with a fixed message.
                if (resp == null)
                {
                    onFail?.Invoke(UnregisterDeviceError.NoInternetConnection, "No internet connection.");
                }
                else
                {
                    if (resp.IsSuccess)
                        onSuccess?.Invoke();
                    else
                    {
                        if (onFail != null)
                        {
                            // Only 404 gets its own code, NoSuchDevice; every other failure is
                            // UnknownError and carries the server's response message.
                            UnregisterDeviceError errorCode = UnregisterDeviceError.UnknownError;
                            if(resp.StatusCode == 404) errorCode = UnregisterDeviceError.NoSuchDevice;
                            
                            onFail.Invoke(errorCode, resp.Message);
                        }
                    }
                }
            });
            request.MethodType = HTTPMethods.Post;
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(body);
            
            _authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                // Any authorization result is reported as UnknownError, passing on its message
                // text.
                onFail.Invoke(UnregisterDeviceError.UnknownError, result.Message);
            });
        }
        
        /// <summary>
        /// Posts the email, current password and new password as serialized JSON. On success the
        /// raw response text is passed to onSuccess unparsed.
        /// </summary>
        public void ChangePassword(string email, string password, string newPassword, Action<string> onSuccess, Action<ChangePasswordError> onFail)
        {
            var body = JsonConvert.SerializeObject(new
            {
                email = email,
                password = password,
                newPassword = newPassword
            });

            HTTPRequest request = new HTTPRequest(new Uri(_serverUrl + "/app" + registrationPath + "/change/password"), HTTPMethods.Post, (req, resp) =>
            {
                if (resp == null)
                {
                    onFail?.Invoke(ChangePasswordError.UnknownError);
                }
                else
                {
                    if(resp.IsSuccess)
                        onSuccess?.Invoke(resp.DataAsText);
                    else
                    {
                        if (onFail != null)
                        {
                            // 400 maps to InvalidPassword, 404 to UserDoesNotExists and any other
                            // status to UnknownError.
                            var errorCode = resp.StatusCode switch
                            {
                                400 => ChangePasswordError.InvalidPassword,
                                404 => ChangePasswordError.UserDoesNotExists,
                                _ => ChangePasswordError.UnknownError
                            };
                            
                            onFail?.Invoke(errorCode);
                        }
                    }
                }
            });
            request.MethodType = HTTPMethods.Post;
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(body);
            _authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                // The authorization result is not inspected; it always becomes UnknownError.
                onFail.Invoke(ChangePasswordError.UnknownError);
            });
        }
        
        /// <summary>
        /// Sends a DELETE to /app/user with no body and no extra headers set here. On failure
        /// onFail receives the raw HTTP status code and message instead of an enum.
        /// </summary>
        public void DeleteUser(Action onSuccess, Action<int, string> onFail)
        {
            HTTPRequest request = new HTTPRequest(new Uri(_serverUrl + "/app/user"), HTTPMethods.Delete, (req, resp) => {
                if (resp == null)
                {
                    // A missing response is reported as status 0 with a fixed message, so callers
                    // can tell it apart from real HTTP codes.
                    onFail.Invoke(0, "Unknow error");
                }
                else
                {
                    if(resp.IsSuccess)
                        onSuccess.Invoke();
                    else
                    {
                        Debug.Log("Message: " + resp.Message);
                        onFail?.Invoke(resp.StatusCode, resp.Message);
                    }
                }
            });
            _authorizationService.AuthorizeAndSendRequest(request, result => {
                // The authorization result's status code and message are passed through unchanged.
                onFail.Invoke(result.StatusCode, result.Message);
            });
        }
        
        /// <summary>
        /// Editor and player builds of Windows and macOS map to the same name. Any platform not
        /// listed, including Linux or WebGL, falls through to "ANDROID".
        /// </summary>
        private static string GetRuntimePlatform(RuntimePlatform platform)
        {
            return platform switch
            {
                RuntimePlatform.WindowsEditor => "WINDOWS",
                RuntimePlatform.WindowsPlayer => "WINDOWS",
                RuntimePlatform.OSXEditor => "MAC",
                RuntimePlatform.OSXPlayer => "MAC",
                RuntimePlatform.IPhonePlayer => "IOS",
                _ => "ANDROID"
            };
        }
    }
}
