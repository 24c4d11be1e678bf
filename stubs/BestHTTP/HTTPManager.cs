// Stand-in for BestHTTP's HTTPManager (and the BestHTTP.Cookies namespace): the one HttpClient that every
// HTTPRequest goes through. Callbacks reach the main thread through UnityStub.MainThread, which the player loop empties.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Cookies;

namespace BestHTTP
{
    /// <summary>
    /// Holds the shared HttpClient: redirects followed (up to 10), gzip/deflate/brotli decoded, cookies kept.
    /// </summary>
    public static class HTTPManager
    {
        internal static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("BestHTTP.ConnectTimeout");

        private static readonly object _sync = new object();
        private static HttpClient _client;

        internal static HttpClient Client
        {
            get
            {
                Setup();
                return _client;
            }
        }

        public static void Setup()
        {
            lock (_sync)
            {
                if (_client != null)
                {
                    return;
                }

                var handler = new SocketsHttpHandler
                {
                    AllowAutoRedirect = true,
                    MaxAutomaticRedirections = 10,
                    AutomaticDecompression = DecompressionMethods.All,
                    UseCookies = true,
                    CookieContainer = CookieJar.Container,
                    ConnectCallback = ConnectAsync
                };
                _client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
            }
        }

        /// <summary>
        /// Opens the connection within the ConnectTimeout of the request that asked for it.
        /// </summary>
        private static async ValueTask<System.IO.Stream> ConnectAsync(SocketsHttpConnectionContext context, CancellationToken cancellationToken)
        {
            context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out TimeSpan timeout);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                if (timeout > TimeSpan.Zero)
                {
                    timeoutSource.CancelAfter(timeout);
                }
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, timeoutSource.Token);
                    return new NetworkStream(socket, true);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new TimeoutException("Connecting to " + context.DnsEndPoint + " timed out.");
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
        }
    }
}

namespace BestHTTP.Cookies
{
    /// <summary>
    /// The cookies that the server sets, kept for later requests.
    /// </summary>
    public static class CookieJar
    {
        internal static readonly CookieContainer Container = new CookieContainer();
    }
}
