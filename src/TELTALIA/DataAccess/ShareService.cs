/*
 * Talks to the sharing server over HTTP and imports what it receives. Reserve, message and inbox
 * calls go through send, which adds an optional JSON body, sends the request through the
 * authorization service and reports either the answer's text or a status code and message. The
 * fileId from ReserveSpace is the path segment for UploadFileToReservedSpace and the fileId field
 * of SendMessage. DownloadAndImportRecievedFile loads the local record and downloads the archive
 * to a temporary zip. It then hands the file to import, which chooses the package path or the
 * scene path and reports a single status to onStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BestHTTP;
using GALLANIX.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Sharing through the server: a file is reserved, uploaded and then sent with a message, and
    /// each recipient finds it in the inbox. A received package is extracted into its own folder;
    /// a received scene becomes the user's own (imported) scene.
    /// </summary>
    public class ShareService : IShareService
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly IHCVApplication _application;
        private readonly IRecievedFileRepository _recievedFileRepository;
        private readonly ISceneRepository _sceneRepository;
        private readonly TagRepository _tagRepository;
        private readonly IUserSettings _userSettings;
        private readonly Localizator _localizator;

        public ShareService(IAuthorizationService authorizationService, IHCVApplication application, IRecievedFileRepository recievedFileRepository,
            ISceneRepository sceneRepository, TagRepository tagRepository, IUserSettings userSettings, Localizator localizator)
        {
            _authorizationService = authorizationService;
            _application = application;
            _recievedFileRepository = recievedFileRepository;
            _sceneRepository = sceneRepository;
            _tagRepository = tagRepository;
            _userSettings = userSettings;
            _localizator = localizator;
        }

        public void ReserveSpace(Action<string> onSuccess, Action<int, string> onFail)
        {
            // The answer is parsed as JSON, and its fileId property is handed to onSuccess, if one
            // was given.
            send(HTTPMethods.Post, "/app/share/reserve", null, text => onSuccess?.Invoke((string)JToken.Parse(text)["fileId"]), onFail);
        }

        public void UploadFileToReservedSpace(string fileId, Stream stream, Action onSuccess, Action<int, string> onFail, Action<int, int> onProgress)
        {
            // No answer at all is reported as 503, as by the other calls.
            var request = HTTPUtilities.CreateUploadFileRequestFromUrl(_application.ServerURL + "/app/share/file/" + fileId, stream, onSuccess,
                (code, message) => onFail?.Invoke(code == 0 ? 503 : code, message), onProgress);
            // The upload goes to the reserved file's path as a PUT.
            request.MethodType = HTTPMethods.Put;
            // Authorization failures reach onFail with their own status code, without the 0-to-503
            // mapping used for request failures.
            _authorizationService.AuthorizeAndSendRequest(request, result => onFail?.Invoke(result.StatusCode, result.Message));
        }

        public void SendMessage(string message, string[] emails, int userId, string senderEmail, string title, RecievedFileType fileType, string fileId, Action<string[], string[]> onSuccess, Action<int, string> onFail)
        {
            // send serializes this object to JSON with these property names; fileType is sent as
            // the enum's name, for example "Package".
            var body = new
            {
                message = message,
                emails = emails,
                userId = userId,
                senderEmail = senderEmail,
                title = title,
                fileType = fileType.ToString(),
                fileId = fileId
            };
            send(HTTPMethods.Post, "/app/share/message", body, text =>
            {
                var result = JToken.Parse(text);
                // onSuccess receives two arrays: the addresses the message was sent to and those
                // that failed.
                onSuccess?.Invoke(result["sentTo"].ToObject<string[]>(), result["failed"].ToObject<string[]>());
            }, onFail);
        }

        public void GetRecievedMessages(int userId, long? lastServerFileId, Action<IEnumerable<RecievedFile>> onSuccess, Action<int, string> onFail)
        {
            // For userId 7 and lastServerFileId 120 this gives
            // "/app/share/messages?user=7&after=120"; a null lastServerFileId leaves out the after
            // parameter.
            var path = "/app/share/messages?user=" + userId + (lastServerFileId == null ? "" : "&after=" + lastServerFileId);
            // Each array element becomes a RecievedFile. file_type is matched case-insensitively,
            // and a missing or unknown value falls back to Package.
            send(HTTPMethods.Get, path, null, text => onSuccess?.Invoke(JArray.Parse(text).Select(x => new RecievedFile()
            {
                ServerFileId = (long)x["server_file_id"],
                FileName = (string)x["file_name"],
                FileType = Enum.TryParse((string)x["file_type"], true, out RecievedFileType type) ? type : RecievedFileType.Package,
                SentFromEmail = (string)x["sent_from_email"],
                SentFromId = (long)x["sent_from_id"],
                Message = (string)x["message"],
                SentDate = (long)x["sent_date"],
                ExpirationDate = (long)x["expiration_date"]
            }).ToList()), onFail);
        }

        public void DownloadAndImportRecievedFile(Guid localId, Action<ImportingRecievedFileStatus, string, string, object> onStatus)
        {
            var recievedFile = _recievedFileRepository.GetById(localId);
            var archivePath = _application.GetTemporaryFilePath("zip");
            // Both download failures and authorization failures report this connection title, with
            // the failure's message as the detail.
            Action<string> onFail = message => onStatus(ImportingRecievedFileStatus.Error, _localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Title"), message, null);

            // The archive is saved to a fresh temporary zip path, and import runs on the path
            // given back when the download completes; no progress callback is passed.
            var request = HTTPUtilities.CreateDownloadFileRequestFromUrl(_application.ServerURL + "/app/share/messages/" + recievedFile.ServerFileId + "/file", archivePath,
                path => import(recievedFile, path, onStatus), onFail, null);
            _authorizationService.AuthorizeAndSendRequest(request, result => onFail(result.Message));
        }

        private void import(RecievedFile recievedFile, string archivePath, Action<ImportingRecievedFileStatus, string, string, object> onStatus)
        {
            string error;
            HashSet<string> newTags = null;
            try
            {
                // Package and SessionPackage go to the received-file repository, which returns an
                // error message or null; every other type is imported as a scene.
                if (recievedFile.FileType == RecievedFileType.Package || recievedFile.FileType == RecievedFileType.SessionPackage)
                {
                    error = _recievedFileRepository.AddDownoadedPackage(recievedFile, archivePath);
                }
                else
                {
                    error = importScene(recievedFile, archivePath, out newTags);
                }
            }
            catch (Exception e)
            {
                // Exceptions become error text, so each import call ends in exactly one onStatus
                // call, either an error or a success.
                error = e.Message;
            }

            if (error != null)
            {
                onStatus(ImportingRecievedFileStatus.Error, _localizator.GetTranslationByKey("Import_Package_Problem_Ttitle"), error, null);
                return;
            }
            // On success, the second argument is the file name and the last is newTags, which
            // stays null for packages.
            onStatus(ImportingRecievedFileStatus.Succesfull, recievedFile.FileName, null, newTags);
        }

        /// <summary>
        /// Adds the archive's scene to the library as a new scene of this user, with its tags; null
        /// on success, else a message.
        /// </summary>
        private string importScene(RecievedFile recievedFile, string archivePath, out HashSet<string> newTags)
        {
            newTags = null;
            // Each import extracts into its own folder, named by a new Guid under the temporary
            // folder.
            var archive = new HockeyArchive(archivePath, Path.Combine(_application.TemporaryFolderPath, Guid.NewGuid().ToString()));
            var scene = archive.Scene;
            if (!archive.IsValid || scene == null)
            {
                return "Error while importing the file";
            }

            // The archive names the files by the sender's ids, so they are looked up before the
            // scene gets its own.
            var filePath = archive.GetSceneFilePath(scene);
            var previewPath = archive.GetScenePreviewPath(scene);
            var audioCommentPath = archive.GetAudioCommentFilePath(scene);

            // Only names not already stored remain. For example, scene tags {"Defense","PP"} with
            // "PP" already in Tag2 leave {"Defense"}. This comparison is ordinal and
            // case-sensitive.
            newTags = new HashSet<string>(scene.Tags ?? new List<string>());
            newTags.ExceptWith(_tagRepository.GetAll().Select(x => x.Name));
            // The new tags are stored hidden but removable and renamable. Save raises TagsChanged.
            _tagRepository.Save(newTags.Select(x => new Tag2(x) { CanBeRemoved = true, CanBeRenamed = true, Visible = false }), null, null);

            // A new Guid, a zero Uid, the Imported flag and the current user as owner make the
            // scene a new local one, distinct from the sender's record.
            scene.Id = Guid.NewGuid();
            scene.Uid = 0;
            scene.Flags = SceneFlags.Imported;
            scene.OwnerId = _userSettings.UserId;
            _sceneRepository.Add(scene);
            // The whole preview is read into memory before it is stored.
            _sceneRepository.AddPreview(scene, File.ReadAllBytes(previewPath));
            // Scene types other than these three store no media file.
            switch (scene.Type)
            {
                case SceneType.Animation:
                    _sceneRepository.AddAnimation(scene, filePath);
                    break;
                case SceneType.Picture:
                    _sceneRepository.AddPicture(scene, filePath);
                    break;
                case SceneType.Video:
                    _sceneRepository.AddVideo(scene, filePath);
                    break;
            }
            // A null path means the archive has no audio comment.
            if (audioCommentPath != null)
            {
                _sceneRepository.AddAudioComment(scene, audioCommentPath);
            }

            // The received file is linked to the new scene, and the record is written back.
            recievedFile.SceneId = scene.Id;
            _recievedFileRepository.Update(recievedFile);
            return null;
        }

        /// <summary>
        /// Sends a request with an optional JSON body; onSuccess gets the body of a success answer.
        /// </summary>
        private void send(HTTPMethods method, string path, object body, Action<string> onSuccess, Action<int, string> onFail)
        {
            var request = new HTTPRequest(new Uri(_application.ServerURL + path), method, (req, resp) =>
            {
                // A null response is reported as 503, the same code the upload uses for no answer.
                if (resp == null)
                {
                    onFail?.Invoke(503, "No internet connection.");
                }
                else if (resp.IsSuccess)
                {
                    // onSuccess is called without a null check; each caller in this class passes a
                    // lambda.
                    onSuccess(resp.DataAsText);
                }
                else
                {
                    onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });
            // Calls without a body, such as the GET for the inbox, get neither a Content-Type
            // header nor raw data.
            if (body != null)
            {
                request.AddHeader("Content-Type", "application/json");
                request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            }
            _authorizationService.AuthorizeAndSendRequest(request, result => onFail?.Invoke(result.StatusCode, result.Message));
        }
    }
}
