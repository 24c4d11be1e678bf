using System;
using System.Collections.Generic;
using System.IO;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Sends scenes and packages to other users and fetches and imports the files sent to this one.
    /// onFail gets the status code (503 when the server did not answer) and a message.
    /// </summary>
    public interface IShareService
    {
        /// <summary>
        /// Reserves room on the server for one file; onSuccess gets its id.
        /// </summary>
        void ReserveSpace(Action<string> onSuccess, Action<int, string> onFail);

        /// <summary>
        /// Uploads the stream into the reserved room and disposes it.
        /// </summary>
        void UploadFileToReservedSpace(string fileId, Stream stream, Action onSuccess, Action<int, string> onFail, Action<int, int> onProgress);

        /// <summary>
        /// Sends the uploaded file with a message to the e-mail addresses; onSuccess gets the
        /// addresses it reached and those that have no account.
        /// </summary>
        void SendMessage(string message, string[] emails, int userId, string senderEmail, string title, RecievedFileType fileType, string fileId, Action<string[], string[]> onSuccess, Action<int, string> onFail);

        /// <summary>
        /// The files sent to the user after the one with lastServerFileId (all of them when null).
        /// </summary>
        void GetRecievedMessages(int userId, long? lastServerFileId, Action<IEnumerable<RecievedFile>> onSuccess, Action<int, string> onFail);

        /// <summary>
        /// Downloads a stored received file and imports it: a package into its own folder, a scene
        /// into the library. On success the data of a scene is the set of tags it added.
        /// </summary>
        void DownloadAndImportRecievedFile(Guid localId, Action<ImportingRecievedFileStatus, string, string, object> onStatus);
    }
}
