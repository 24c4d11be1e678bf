/*
 * Turns incoming synchronization logs into deletions of local FileContent files.
 * ProcessIncomingLogs takes the last log of each FileContent row from
 * FileContentDownloadProvider.GetLastFileContentLogs, keeps the deletes, and queues each row's id
 * and name. Execute later rebuilds the local path from them and deletes the file. Outgoing logs
 * produce nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SqliteExtensions.Logging;
using SqliteExtensions.Synchronization;
using TELTALIA.Models.Queryable;

namespace TELTALIA.DataAccess.AsyncActionProviders
{
    /// <summary>
    /// Removes from this device (files/{FileContentId}{extension of its name}) the file of a
    /// FileContent row that was deleted elsewhere and so from the server.
    /// </summary>
    public class DeletedFileFromServerProvider : IAsyncActionProvider<DeletedFileFromServerParameter>
    {
        private readonly IHCVApplication _application;

        public DeletedFileFromServerProvider(IHCVApplication application)
        {
            _application = application;
        }

        public void Execute(DeletedFileFromServerParameter parameters, Action<AsyncActionResult, object> onFinish)
        {
            // The path is the files folder plus the id and the extension of the name, e.g. id "a1"
            // and name "clip.mp4" give files/a1.mp4, the same path FileContentDownloadProvider
            // reads and writes.
            File.Delete(Path.Combine(_application.AppDataFolder, "files", parameters.FileContentId + Path.GetExtension(parameters.FileContentName)));
            onFinish(AsyncActionResult.Succesfull, null);
        }

        public IEnumerable<DeletedFileFromServerParameter> ProcessIncomingLogs(LogRepository incomingLogRepository)
        {
            // Only the last log per row counts, so a row that is created and then deleted in one
            // batch yields one delete, and one that is deleted and then recreated yields none
            // here.
            return FileContentDownloadProvider.GetLastFileContentLogs(incomingLogRepository)
                .Where(x => x.Type == LogType.Delete)
                .Select(x => new DeletedFileFromServerParameter()
                {
                    FileContentId = (x.Data as FileContent).id,
                    FileContentName = (x.Data as FileContent).name
                })
                .ToList();
        }

        public IEnumerable<DeletedFileFromServerParameter> ProcessOutgoingLogs(LogRepository outgoingLogRepository)
        {
            // Deletions made on this device are turned into DeleteFileOnServer actions by
            // FileContentDownloadProvider, so nothing is queued here.
            return Enumerable.Empty<DeletedFileFromServerParameter>();
        }
    }
}
