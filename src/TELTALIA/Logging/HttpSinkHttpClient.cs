/*
 * Serilog's HTTP sink calls PostAsync with each batch stream, and one HttpClient serves every post
 * until Dispose is called.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Serilog.Sinks.Http;

namespace TELTALIA.Logging
{
    /// <summary>
    /// Posts the log sink's batches as JSON.
    /// </summary>
    public class HttpSinkHttpClient : IHttpClient
    {
        private readonly HttpClient _httpClient = new HttpClient();

        public Task<HttpResponseMessage> PostAsync(string requestUri, Stream contentStream, CancellationToken cancellationToken)
        {
            // Only the content type is set here; the sink supplies the body and the URI.
            var content = new StreamContent(contentStream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            return _httpClient.PostAsync(requestUri, content, cancellationToken);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
