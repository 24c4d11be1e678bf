// Stand-in for BestHTTP's HTTPResponse: the status, reason phrase, headers and body of an answer
// that arrived (any status, errors included).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace BestHTTP
{
    /// <summary>
    /// An HTTP answer. Data and DataAsText are null when the request streamed its body.
    /// </summary>
    public class HTTPResponse
    {
        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        internal HTTPResponse(HttpResponseMessage message)
        {
            StatusCode = (int)message.StatusCode;
            Message = message.ReasonPhrase;
            foreach (var header in message.Headers.Concat(message.Content.Headers))
            {
                if (!_headers.TryGetValue(header.Key, out List<string> values))
                {
                    values = new List<string>();
                    _headers.Add(header.Key, values);
                }
                values.AddRange(header.Value);
            }
        }

        public int StatusCode { get; }

        /// <summary>
        /// The reason phrase of the status line, e.g. "Not Found".
        /// </summary>
        public string Message { get; }

        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;

        public byte[] Data { get; internal set; }

        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        public bool HasHeader(string headerName)
        {
            return _headers.ContainsKey(headerName);
        }

        public string GetFirstHeaderValue(string name)
        {
            return _headers.TryGetValue(name, out List<string> values) && values.Count > 0 ? values[0] : null;
        }
    }
}
