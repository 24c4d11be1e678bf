// Stand-in for BestHTTP's HTTPRequest, its delegates and enums, and GetHTTPResponseAsync: a request sent
// with System.Net.Http. Fragments, upload progress and the completion callback are posted to the main thread
// (UnityStub.MainThread) in that order. The callback gets a null response when no HTTP answer came.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityStub;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate bool OnStreamingDataDelegate(HTTPRequest request, HTTPResponse response, byte[] dataFragment, int dataFragmentLength);

    public delegate void OnUploadProgressDelegate(HTTPRequest request, long uploaded, long uploadLength);

    /// <summary>
    /// The HTTP method of a request.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Delete
    }

    /// <summary>
    /// Where a request is. Only Finished means that a response arrived.
    /// </summary>
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    /// <summary>
    /// One HTTP request. Send() starts it in the background; its callbacks run on the main thread.
    /// Setting OnStreamingData streams the body in fragments of StreamFragmentSize bytes instead of
    /// filling HTTPResponse.Data, and then Timeout applies only with EnableTimoutForStreaming.
    /// </summary>
    public class HTTPRequest
    {
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private CancellationTokenSource _abort;

        public OnStreamingDataDelegate OnStreamingData;
        public OnUploadProgressDelegate OnUploadProgress;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; }

        public HTTPMethods MethodType { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        public byte[] RawData { get; set; }

        /// <summary>
        /// The body is read from this stream, which is disposed when the request ends.
        /// </summary>
        public Stream UploadStream { get; set; }

        /// <summary>
        /// Nothing is cached here, so there is nothing to turn off.
        /// </summary>
        public bool DisableCache { get; set; }

        public int StreamFragmentSize { get; set; } = 4 * 1024;

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        public bool EnableTimoutForStreaming { get; set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetHeader(string name, string value)
        {
            _headers.RemoveAll(header => string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase));
            AddHeader(name, value);
        }

        public string DumpHeaders()
        {
            var dump = new StringBuilder();
            foreach (var header in _headers)
            {
                dump.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }
            return dump.ToString();
        }

        public HTTPRequest Send()
        {
            _abort = new CancellationTokenSource();
            State = HTTPRequestStates.Queued;
            Task.Run(RunAsync);
            return this;
        }

        /// <summary>
        /// Stops a request in flight; its callback then gets a null response in state Aborted.
        /// </summary>
        public void Abort()
        {
            if (State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing)
            {
                _abort.Cancel();
            }
        }

        private async Task RunAsync()
        {
            HTTPResponse response = null;
            bool streaming = OnStreamingData != null;
            using (var timeout = new CancellationTokenSource())
            using (var cancel = CancellationTokenSource.CreateLinkedTokenSource(_abort.Token, timeout.Token))
            {
                if (!streaming || EnableTimoutForStreaming)
                {
                    timeout.CancelAfter(Timeout);
                }
                try
                {
                    State = HTTPRequestStates.Processing;
                    // A GET is tried once more when the connection fails before any answer.
                    int attempts = MethodType == HTTPMethods.Get ? 2 : 1;
                    HttpResponseMessage message = null;
                    while (message == null)
                    {
                        try
                        {
                            message = await HTTPManager.Client.SendAsync(BuildMessage(), HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                        }
                        catch (HttpRequestException) when (--attempts > 0 && !cancel.IsCancellationRequested)
                        {
                        }
                    }
                    using (message)
                    {
                        var received = new HTTPResponse(message);
                        if (streaming)
                        {
                            await StreamAsync(received, await message.Content.ReadAsStreamAsync(cancel.Token), cancel.Token);
                        }
                        else
                        {
                            received.Data = await message.Content.ReadAsByteArrayAsync(cancel.Token);
                        }
                        response = received;
                    }
                    State = HTTPRequestStates.Finished;
                }
                catch (Exception exception)
                {
                    Exception = exception;
                    if (_abort.IsCancellationRequested)
                    {
                        State = HTTPRequestStates.Aborted;
                    }
                    else if (timeout.IsCancellationRequested)
                    {
                        State = HTTPRequestStates.TimedOut;
                    }
                    else if (exception.InnerException is TimeoutException)
                    {
                        State = HTTPRequestStates.ConnectionTimedOut;
                    }
                    else
                    {
                        State = HTTPRequestStates.Error;
                    }
                }
                finally
                {
                    UploadStream?.Dispose();
                }
            }
            MainThread.Post(() => Callback?.Invoke(this, response));
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            message.Options.Set(HTTPManager.ConnectTimeoutKey, ConnectTimeout);
            if (UploadStream != null)
            {
                message.Content = new UploadContent(this);
            }
            else if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            foreach (var header in _headers)
            {
                // Content-Type and the other body headers belong to the content.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (message.Content != null && message.Content.Headers.ContentType == null)
            {
                message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            }
            return message;
        }

        private async Task StreamAsync(HTTPResponse response, Stream body, CancellationToken token)
        {
            while (true)
            {
                // Each fragment gets its own buffer, since it is handed over to the main thread.
                byte[] fragment = new byte[StreamFragmentSize];
                int length = 0;
                int read;
                while (length < fragment.Length && (read = await body.ReadAsync(fragment, length, fragment.Length - length, token)) > 0)
                {
                    length += read;
                }
                if (length == 0)
                {
                    return;
                }
                int fragmentLength = length;
                MainThread.Post(() => OnStreamingData?.Invoke(this, response, fragment, fragmentLength));
                if (length < fragment.Length)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The body read from UploadStream, reporting each part sent through OnUploadProgress.
        /// </summary>
        private class UploadContent : HttpContent
        {
            private readonly HTTPRequest _request;

            public UploadContent(HTTPRequest request)
            {
                _request = request;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                Stream source = _request.UploadStream;
                long total = source.Length;
                long uploaded = 0;
                byte[] buffer = new byte[64 * 1024];
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, read);
                    uploaded += read;
                    long progress = uploaded;
                    MainThread.Post(() => _request.OnUploadProgress?.Invoke(_request, progress, total));
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _request.UploadStream.Length;
                return true;
            }
        }
    }

    /// <summary>
    /// Awaitable sending of a request.
    /// </summary>
    public static class HTTPRequestAsyncExtensions
    {
        /// <summary>
        /// Sends the request if it has not been sent and completes when its callback has run: with the
        /// response once it finished, cancelled when aborted, and failed when no answer came.
        /// </summary>
        public static Task<HTTPResponse> GetHTTPResponseAsync(this HTTPRequest request)
        {
            var completion = new TaskCompletionSource<HTTPResponse>();
            OnRequestFinishedDelegate callback = request.Callback;
            request.Callback = (req, resp) =>
            {
                callback?.Invoke(req, resp);
                if (req.State == HTTPRequestStates.Finished)
                {
                    completion.TrySetResult(resp);
                }
                else if (req.State == HTTPRequestStates.Aborted)
                {
                    completion.TrySetCanceled();
                }
                else
                {
                    completion.TrySetException(req.Exception ?? new Exception("The request ended as " + req.State + "."));
                }
            };
            if (request.State == HTTPRequestStates.Initial)
            {
                request.Send();
            }
            return completion.Task;
        }
    }
}
