/*
 * Queues and runs the file transfers behind FileContent rows during synchronization.
 * ProcessOutgoingLogs and ProcessIncomingLogs reduce the logs to the last one per row through
 * GetLastFileContentLogs and map each to a FileContenActionParameter carrying id, name and action.
 * Execute later turns that parameter into an HTTP request against ServerURL/app/files/{id}, or
 * into a local delete, and sends server requests through IAuthorizationService. Results reach the
 * caller through onFinish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP;
using SqliteExtensions.Logging;
using SqliteExtensions.Synchronization;
using TELTALIA.DataAccess.Files;
using TELTALIA.Models.Queryable;

namespace TELTALIA.DataAccess.AsyncActionProviders
{
    /// <summary>
    /// Moves the files of FileContent rows between this device (files/{FileContentId}{extension})
    /// and the server (/app/files/{FileContentId}): a file created or changed here is uploaded, one
    /// deleted here is deleted on the server, and one created or changed elsewhere is downloaded.
    /// </summary>
    public class FileContentDownloadProvider : IAsyncActionProvider<FileContenActionParameter>
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly IHCVApplication _application;

        public FileContentDownloadProvider(IAuthorizationService authorizationService, IHCVApplication application)
        {
            _authorizationService = authorizationService;
            _application = application;
        }

        public void Execute(FileContenActionParameter parameters, Action<AsyncActionResult, object> onFinish)
        {
            var url = _application.ServerURL + "/app/files/" + parameters.FileContentId;
            // The local name adds the extension of FileName, e.g. "a1" and "clip.mp4" give
            // files/a1.mp4.
            var localPath = Path.Combine(_application.AppDataFolder, "files", parameters.FileContentId + Path.GetExtension(parameters.FileName));
            Action onSuccess = () => onFinish(AsyncActionResult.Succesfull, null);
            // A failure hands only the message on as the result object; the status code is
            // dropped.
            Action<int, string> onFail = (code, message) => onFinish(AsyncActionResult.Error, message);
            HTTPRequest request;

            // ActionType is kept as an int in the queued parameter and cast back to the enum here.
            switch ((FileContentActionType)parameters.ActionType)
            {
                case FileContentActionType.AddFile:
                    // A file deleted here since cannot be sent any more; there is nothing to retry.
                    if (!File.Exists(localPath))
                    {
                        UnityEngine.Debug.Log("File at path " + localPath + " does not exist");
                        onSuccess();
                        return;
                    }
                    request = HTTPUtilities.CreateUploadFileRequestFromUrl(url, localPath, onSuccess, onFail, null);
                    // Uploads use PUT on the same address that downloads read from.
                    request.MethodType = HTTPMethods.Put;
                    break;
                case FileContentActionType.DownloadFile:
                    // CreateDirectory does nothing when the folder exists, and otherwise creates
                    // it so the download has somewhere to write.
                    Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                    // The path passed to the success callback is ignored; the file is expected at
                    // localPath.
                    request = HTTPUtilities.CreateDownloadFileRequestFromUrl(url, localPath, path => onSuccess(), onFail, null);
                    break;
                case FileContentActionType.DeleteFileOnServer:
                    request = new HTTPRequest(new Uri(url), HTTPMethods.Delete, (req, resp) =>
                    {
                        // A null response means none arrived, and it is reported with status 0 and
                        // a fixed message.
                        if (resp != null && resp.IsSuccess)
                            onSuccess();
                        else
                            onFail(resp?.StatusCode ?? 0, resp?.Message ?? "No internet connection.");
                    });
                    break;
                // DeleteLocalFile, and any other value, deletes the local file without contacting
                // the server.
                default:
                    File.Delete(localPath);
                    onSuccess();
                    return;
            }
            // Only the three server actions get here. An authorisation failure is passed to onFail
            // with its status and message, and the request's own callback handles any response.
            _authorizationService.AuthorizeAndSendRequest(request, result => onFail(result.StatusCode, result.Message));
        }

        /// <summary>
        /// Each row whose last incoming log is a create or an update is downloaded again, whatever
        /// field changed.
        /// </summary>
        public IEnumerable<FileContenActionParameter> ProcessIncomingLogs(LogRepository incomingLogRepository)
        {
            // Deleted files are removed by DeletedFileFromServerProvider.
            return GetLastFileContentLogs(incomingLogRepository)
                .Where(x => x.Type != LogType.Delete)
                .Select(x => toParameter(x, FileContentActionType.DownloadFile))
                .ToList();
        }

        /// <summary>
        /// Outgoing deletes become DeleteFileOnServer and every other last log becomes an upload;
        /// DeleteLocalFile is never produced here.
        /// </summary>
        public IEnumerable<FileContenActionParameter> ProcessOutgoingLogs(LogRepository outgoingLogRepository)
        {
            return GetLastFileContentLogs(outgoingLogRepository)
                .Select(x => toParameter(x, x.Type == LogType.Delete ? FileContentActionType.DeleteFileOnServer : FileContentActionType.AddFile))
                .ToList();
        }

        /// <summary>
        /// The last log of each FileContent row, which tells what became of its file.
        /// </summary>
        internal static IEnumerable<Log> GetLastFileContentLogs(LogRepository logRepository)
        {
            // ORDER BY OrderNumber makes Last() the newest log of each EntityKey, because GroupBy
            // keeps the source order within a group. The entity type is filtered in memory after
            // all logs are read.
            return logRepository.QueryLog("SELECT * FROM {0} ORDER BY OrderNumber")
                .Where(x => x.EntityType == typeof(FileContent))
                .GroupBy(x => x.EntityKey)
                .Select(x => x.Last());
        }

        /// <summary>
        /// Callers pass only FileContent logs, so Data is read as a FileContent for its id and
        /// name.
        /// </summary>
        private static FileContenActionParameter toParameter(Log log, FileContentActionType actionType)
        {
            return new FileContenActionParameter()
            {
                FileContentId = (log.Data as FileContent).id,
                FileName = (log.Data as FileContent).name,
                ActionType = (int)actionType
            };
        }
    }
}
