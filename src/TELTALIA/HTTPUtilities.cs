using BestHTTP;
using System;
using System.IO;

namespace TELTALIA
{
    /// <summary>
    /// Public class that provides common methods for internet connection.
    /// </summary>
    public class HTTPUtilities
    {
        /// <summary>
        /// Creates a new <see cref="HTTPRequest"/> configured to download a file from a given URL to a local path.
        /// This method delegates to the full <see cref="CreateDownloadFileRequestFromUrl(string, string, Action{string}, Action{int,string}, Action{int,int})"/> overload,
        /// wrapping the <paramref name="onFail"/> callback so that only the error message is forwarded.
        /// </summary>
        /// <param name="url">The URL of the file to download.</param>
        /// <param name="destinationPath">The local file path where the downloaded file will be saved.</param>
        /// <param name="onSuccess">
        /// Callback invoked when the download completes successfully.
        /// Receives the local <paramref name="destinationPath"/> as its argument.
        /// </param>
        /// <param name="onFail">
        /// Callback invoked when the download fails.
        /// Receives only the error message (the HTTP status code is discarded).
        /// </param>
        /// <param name="onProgress">
        /// Callback invoked as each chunk of data is streamed from the server.
        /// Receives (bytesReceivedSoFar, totalFileSize) as its arguments so callers can
        /// display a progress bar without waiting for the full download to finish.
        /// Set to <c>null</c> to disable progress reporting.
        /// </param>
        /// <returns>
        /// A fully configured <see cref="HTTPRequest"/> object.
        /// The caller is responsible for calling <see cref="HTTPRequest.Send"/> to start the download.
        /// </returns>
        /// <example>
        /// <code>
        /// HTTPRequest request = HTTPUtilities.CreateDownloadFileRequestFromUrl(
        ///     url: "https://example.com/data.zip",
        ///     destinationPath: Application.persistentDataPath + "/data.zip",
        ///     onSuccess: path => Debug.Log($"Saved to {path}"),
        ///     onFail: msg => Debug.LogError($"Download failed: {msg}"),
        ///     onProgress: (received, total) => progressBar.value = (float)received / total
        /// );
        /// request.Send();
        /// </code>
        /// </example>
        public static HTTPRequest CreateDownloadFileRequestFromUrl(string url, string destinationPath, Action<string> onSuccess, Action<string> onFail, Action<int, int> onProgress)
        {
            return CreateDownloadFileRequestFromUrl(url, destinationPath, onSuccess, (code, message) => onFail?.Invoke(message), onProgress);
        }

        /// <summary>
        /// Creates a new <see cref="HTTPRequest"/> configured to download a file from a given URL to a local path.
        /// The request is not sent automatically — call <see cref="HTTPRequest.Send"/> on the returned object to start it.
        /// </summary>
        /// <param name="url">The URL of the file to download.</param>
        /// <param name="destinationPath">The local file path where the downloaded file will be saved (e.g. <c>Application.persistentDataPath + "/data.zip"</c>).</param>
        /// <param name= "onSuccess">
        /// Callback invoked when the download completes successfully.
        /// Receives the local <paramref name="destinationPath"/> as its argument.
        /// </param>
        /// <param name="onFail">
        /// Callback invoked when the download fails.
        /// Receives the HTTP status code and message for contextual user feedback.
        /// If the failure should force a user logout, check for <c>code == 403</c>
        /// before showing the error dialog.
        /// </param>
        /// <param name="onProgress">
        /// Callback invoked as each chunk of data is streamed from the server.
        /// Receives (bytesReceivedSoFar, totalFileSize) as its arguments so callers can
        /// display a progress bar without waiting for the full download to finish.
        /// Set to <c>null</c> to disable progress reporting.
        /// </param>
        /// <returns>
        /// A fully configured <see cref="HTTPRequest"/> object.
        /// The caller is responsible for calling <see cref="HTTPRequest.Send"/> to start the download.
        /// </returns>
        /// <example>
        /// <code>
        /// HTTPRequest request = HTTPUtilities.CreateDownloadFileRequestFromUrl(
        ///     url: "https://localhost:5001/package/download/123",
        ///     destinationPath: Application.persistentDataPath + "/package.zip",
        ///     onSuccess: path => Debug.Log($"Saved to {path}"),
        ///     onFail: (code, msg) => {
        ///         if (code == 403) { ScheduleUserForLogOut(); Logout(); }
        ///         else Debug.LogError($"Download failed: {msg}");
        ///     },
        ///     onProgress: (received, total) => progressBar.value = (float)received / total
        /// );
        /// request.Send();
        /// </code>
        /// </example>
        public static HTTPRequest CreateDownloadFileRequestFromUrl(string url, string destinationPath, Action<string> onSuccess, Action<int, string> onFail, Action<int, int> onProgress)
        {
            // The file is created or truncated here, before the request is sent, so a destination
            // that already exists is emptied even if the download never starts.
            FileStream fs = new FileStream(destinationPath, FileMode.Create);

            HTTPRequest request = new HTTPRequest(new Uri(url), (req, resp) =>
            {
                // The stream is closed first, before either branch runs, so the file handle is
                // released before the file can be deleted or handed to onSuccess.
                fs.Dispose();
                // A request that ends in any state other than Finished, or that gets a non-success
                // status, takes the failure path, and the partial file is removed there.
                if (req.State == HTTPRequestStates.Finished && resp.IsSuccess)
                {
                    onSuccess?.Invoke(destinationPath);
                }
                else
                {
                    // Delete the partial/corrupt file immediately so it cannot be
                    // mistaken for a valid download on the next check.
                    if (File.Exists(destinationPath))
                    {
                        File.Delete(destinationPath);
                    }

                    // The response is null when no reply was received, for example on a connection
                    // error or timeout, so status code 0 marks a failure that has no HTTP status.
                    if (resp != null)
                    {
                        onFail?.Invoke(resp.StatusCode, resp.Message);
                    }
                    else
                    {
                        onFail?.Invoke(0, "No internet connection.");
                    }
                }
            })
            {
                // Data arrives in fragments of up to 1 MB (1 * 1024 * 1024 = 1048576 bytes), which
                // limits how much of the download is held in memory at once.
                StreamFragmentSize = 1 * 1024 * 1024,
                DisableCache = true
            };

            // These two values are captured by the streaming callback and persist across all of
            // its calls for this one request.
            long fileSize = 0;
            long totalDownloaded = 0;
            // Returning true lets BestHTTP recycle the fragment buffer, so each fragment must be
            // written to the file before this handler returns.
            request.OnStreamingData += (req, resp, dataFragment, dataFragmentLength) =>
            {
                if (resp != null && resp.IsSuccess)
                {
                    // The header is read only once, on the first fragment. After that, -1 marks
                    // the size as unknown, so a missing or unparsable header is not checked again.
                    if (fileSize == 0)
                    {
                        if (!resp.HasHeader("File-Size"))
                        {
                            fileSize = -1;
                        }
                        else if (!long.TryParse(resp.GetFirstHeaderValue("File-Size"), out fileSize))
                        {
                            fileSize = -1;
                        }
                    }

                    // The running total is kept even when the size is unknown, but in that case it
                    // is not reported.
                    totalDownloaded += dataFragmentLength;

                    // The casts to int overflow for files of 2 GiB or more, so both reported
                    // values are only meaningful below that size.
                    if (fileSize > 0)
                    {
                        onProgress?.Invoke((int)totalDownloaded, (int)fileSize);
                    }
                    else
                    {
                        // When the size is unknown, the fragment length is passed as both values,
                        // so a caller computing received / total sees 1 for every fragment and
                        // gets no real progress.
                        onProgress?.Invoke(dataFragmentLength, dataFragmentLength);
                    }

                    // Fragments from a non-success response are neither written nor counted, so an
                    // error body never lands in the destination file.
                    fs.Write(dataFragment, 0, dataFragmentLength);
                }

                return true;
            };
            return request;
        }

        /// <summary>
        /// Creates a new <see cref="HTTPRequest"/> configured to upload a local file to a given URL.
        /// The file is streamed from disk using 1 MB chunks so arbitrarily large files are handled
        /// without loading the entire content into memory.
        /// The request is not sent automatically — call <see cref="HTTPRequest.Send"/> on the returned object to start it.
        /// </summary>
        /// <param name="url">The destination URL for the upload.</param>
        /// <param name="filePath">The local file path of the file to upload.</param>
        /// <param name="onSuccess">Callback invoked when the upload completes successfully.</param>
        /// <param name="onFail">
        /// Callback invoked when the upload fails.
        /// Receives the HTTP status code and message for contextual user feedback.
        /// If the failure should force a user logout, check for <c>code == 403</c> before showing the error dialog.
        /// </param>
        /// <param name="onProgress">
        /// Callback invoked as each chunk of data is sent to the server.
        /// Receives (bytesSentSoFar, totalFileSize) as its arguments so callers can
        /// display a progress bar without waiting for the full upload to finish.
        /// Set to <c>null</c> to disable progress reporting.
        /// </param>
        /// <returns>
        /// A fully configured <see cref="HTTPRequest"/> object.
        /// The caller is responsible for calling <see cref="HTTPRequest.Send"/> to start the upload.
        /// </returns>
        /// <example>
        /// <code>
        /// HTTPRequest request = HTTPUtilities.CreateUploadFileRequestFromUrl(
        ///     url: "https://example.com/upload",
        ///     filePath: Application.persistentDataPath + "/data.zip",
        ///     onSuccess: () => Debug.Log("Upload succeeded"),
        ///     onFail: (code, msg) => {
        ///         if (code == 403) { ScheduleUserForLogOut(); Logout(); }
        ///         else Debug.LogError($"Upload failed: {msg}");
        ///     },
        ///     onProgress: (sent, total) => progressBar.value = (float)sent / total
        /// );
        /// request.Send();
        /// </code>
        /// </example>
        public static HTTPRequest CreateUploadFileRequestFromUrl(string url, string filePath, Action onSuccess, Action<int, string> onFail, Action<int, int> onProgress)
        {
            // The file is opened before the request is built. Ownership of the stream passes to
            // the overload below, which disposes it in the completion callback.
            FileStream fs = new FileStream(filePath, FileMode.Open);
            return CreateUploadFileRequestFromUrl(url, fs, onSuccess, onFail, onProgress);
        }

        /// <summary>
        /// Creates a new <see cref="HTTPRequest"/> configured to upload a file to a given URL.
        /// The file is streamed from the provided <see cref="Stream"/> using 1 MB chunks so arbitrarily large
        /// files are handled without loading the entire content into memory.
        /// The request is not sent automatically — call <see cref="HTTPRequest.Send"/> on the returned object to start it.
        ///
        /// IMPORTANT: The provided stream will be disposed once the upload finishes
        /// </summary>
        /// <param name="url">The destination URL for the upload.</param>
        /// <param name="stream">The stream of the file to upload.</param>
        /// <param name="onSuccess">Callback invoked when the upload completes successfully.</param>
        /// <param name="onFail">
        /// Callback invoked when the upload fails.
        /// Receives the HTTP status code and message for contextual user feedback.
        /// If the failure should force a user logout, check for <c>code == 403</c> before showing the error dialog.
        /// </param>
        /// <param name="onProgress">
        /// Callback invoked as each chunk of data is sent to the server.
        /// Receives (bytesSentSoFar, totalFileSize) as its arguments so callers can
        /// display a progress bar without waiting for the full upload to finish.
        /// Set to <c>null</c> to disable progress reporting.
        /// </param>
        /// <returns>
        /// A fully configured <see cref="HTTPRequest"/> object.
        /// The caller is responsible for calling <see cref="HTTPRequest.Send"/> to start the upload.
        /// </returns>
        /// <example>
        /// <code>
        /// HTTPRequest request = HTTPUtilities.CreateUploadFileRequestFromUrl(
        ///     url: "https://example.com/upload",
        ///     stream: new FileStream("/data.zip", FileMode.Open),
        ///     onSuccess: () => Debug.Log("Upload succeeded"),
        ///     onFail: (code, msg) => {
        ///         if (code == 403) { ScheduleUserForLogOut(); Logout(); }
        ///         else Debug.LogError($"Upload failed: {msg}");
        ///     },
        ///     onProgress: (sent, total) => progressBar.value = (float)sent / total
        /// );
        /// request.Send();
        /// </code>
        /// </example>
        public static HTTPRequest CreateUploadFileRequestFromUrl(string url, Stream stream, Action onSuccess, Action<int, string> onFail, Action<int, int> onProgress)
        {

            HTTPRequest request = new HTTPRequest(new Uri(url), (req, resp) =>
            {
                // The stream is disposed on both success and failure, so a caller must not reuse
                // it once the request has completed.
                stream?.Dispose();
                if (req.State == HTTPRequestStates.Finished && resp.IsSuccess)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    if (resp != null)
                    {
                        onFail?.Invoke(resp.StatusCode, resp.Message);
                    }
                    else
                    {
                        onFail?.Invoke(0, "No internet connection.");
                    }
                }
            })
            {
                // The stream is read in fragments of up to 1 MB, so the whole file is never loaded
                // into memory at once.
                UploadStream = stream,
                StreamFragmentSize = 1 * 1024 * 1024, // 1 MB
                DisableCache = true,
            };

            // The length is read once, here, so the stream must support Length. A non-seekable
            // stream throws at this point, before the request is returned.
            long fileSize = stream.Length;
            // The streamed answer keeps the request free of the timeout during a long upload.
            request.OnStreamingData += (req, resp, dataFragment, dataFragmentLength) => true;
            request.OnUploadProgress += (req, uploaded, length) =>
            {
                // The same int casts apply as in the download path, so progress values
                // overflow for uploads of 2 GiB or more.
                onProgress?.Invoke((int)uploaded, (int)fileSize);
            };
            return request;
        }
    }
}
