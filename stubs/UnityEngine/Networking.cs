// Stand-in for UnityEngine.Networking (UnityWebRequest and its download handlers): a GET that really
// completes on a background task, over HttpClient or from disk for file:// addresses and plain paths,
// so that callers may busy-wait on isDone.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>One GET request; it runs in the background once sent.</summary>
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly string _url;
        private volatile bool _isDone;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            _url = url;
            this.downloadHandler = downloadHandler;
        }

        /// <summary>Outcome of a request.</summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        public DownloadHandler downloadHandler { get; }

        public Result result { get; private set; }

        public string error { get; private set; }

        public bool isDone => _isDone;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Fetch);
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose()
        {
        }

        /// <summary>An HTTP status outside 2xx is a ProtocolError; its body is still kept.</summary>
        private async Task Fetch()
        {
            try
            {
                if (Uri.TryCreate(_url, UriKind.Absolute, out Uri uri) && !uri.IsFile)
                {
                    using (HttpResponseMessage response = await _client.GetAsync(uri))
                    {
                        downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                            result = Result.ProtocolError;
                            return;
                        }
                    }
                }
                else
                {
                    downloadHandler.data = await File.ReadAllBytesAsync(uri?.LocalPath ?? _url);
                }
                result = Result.Success;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
            finally
            {
                _isDone = true;
            }
        }
    }

    /// <summary>The running request, for a coroutine to wait on.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            _request = request;
        }

        internal override bool Done => _request.isDone;
    }

    /// <summary>Keeps the bytes of the response.</summary>
    public class DownloadHandler
    {
        internal DownloadHandler()
        {
        }

        public byte[] data { get; internal set; }
    }

    /// <summary>Keeps the response and decodes it as a sound of the given type.</summary>
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly AudioType _audioType;
        private AudioClip _clip;

        internal DownloadHandlerAudioClip(AudioType audioType)
        {
            _audioType = audioType;
        }

        /// <summary>The decoded clip, or null when the response is no sound that can be decoded here.</summary>
        public static AudioClip GetContent(UnityWebRequest www)
        {
            var handler = (DownloadHandlerAudioClip)www.downloadHandler;
            return handler._clip ?? (handler._clip = handler.data == null ? null : AudioClip.Decode(handler.data, handler._audioType));
        }
    }

    /// <summary>Requests for media.</summary>
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, new DownloadHandlerAudioClip(audioType));
    }
}
