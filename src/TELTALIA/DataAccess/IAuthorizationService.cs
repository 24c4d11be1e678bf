using System;
using BestHTTP;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Sends requests to the server on behalf of the signed-in user.
    /// </summary>
    public interface IAuthorizationService
    {
        /// <summary>
        /// Adds the user's credentials to the request and sends it; the request's own callback gets
        /// the response. onFail is called instead when the user cannot be authorised.
        /// </summary>
        void AuthorizeAndSendRequest(HTTPRequest request, Action<AuthorizationResult> onFail);
    }
}
