// Stand-in for Serilog.Sinks.Http's IHttpClient: what the durable HTTP sink posts its batches through.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Serilog.Sinks.Http
{
    /// <summary>
    /// Posts one batch (a JSON array of events) to the log server. The sink disposes it with the logger.
    /// </summary>
    public interface IHttpClient : IDisposable
    {
        Task<HttpResponseMessage> PostAsync(string requestUri, Stream contentStream, CancellationToken cancellationToken);
    }
}
