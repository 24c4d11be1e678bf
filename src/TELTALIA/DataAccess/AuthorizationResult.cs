/*
 * Holds a status code and message describing an authorization outcome.
 */
using UnityEngine;

namespace TELTALIA.DataAccess
{
    public class AuthorizationResult
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
    }
}
