/*
 * Re-downloads the files of purchased scenes that arrive from synchronization unedited.
 * ProcessIncomingLogs takes the last log per Scene row and keeps the scenes that are not deleted,
 * are flagged Purchased, have is_edited 0 and a nonzero uid, then queues each uid. Execute asks
 * ShopService for the scene archive, unpacks it into a fresh temporary folder, and attaches its
 * preview, main file and any audio comment to the local scene row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SqliteExtensions.Logging;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using SceneQueryable = TELTALIA.Models.Queryable.Scene;

namespace TELTALIA.DataAccess.AsyncActionProviders
{
    /// <summary>
    /// The files of a shop or portal scene are not synchronized; when such a scene arrives
    /// unedited from another device, its files are downloaded from the shop again
    /// (/app/teltalia/1/shop/scene/download/{uid}).
    /// </summary>
    public class SceneFileDownloadProvider : IAsyncActionProvider<SceneFileDownloadParameter>
    {
        private readonly ShopService _shopService;
        private readonly ISceneRepository _sceneRepository;
        private readonly IHCVApplication _application;

        public SceneFileDownloadProvider(ShopService shopService, ISceneRepository sceneRepository, IHCVApplication application)
        {
            _shopService = shopService;
            _sceneRepository = sceneRepository;
            _application = application;
        }

        public void Execute(SceneFileDownloadParameter parameters, Action<AsyncActionResult, object> onFinish)
        {
            // DownloadScene hands the downloaded archive's path to the first callback and an error
            // message to the second.
            _shopService.DownloadScene(parameters.SceneUid, path =>
            {
                // The scene is looked up only after the download finishes, so one removed in the
                // meantime comes back null.
                var scene = _sceneRepository.GetByUid(parameters.SceneUid);
                // Each run extracts into its own Guid-named folder under TemporaryFolderPath, so
                // runs do not share files.
                var archive = new HockeyArchive(path, Path.Combine(_application.TemporaryFolderPath, Guid.NewGuid().ToString()));
                // An archive that is invalid or holds no scene fails the action before the
                // repository is touched.
                if (!archive.IsValid || archive.Scene == null)
                {
                    onFinish(AsyncActionResult.Error, "Error while importing the file");
                    return;
                }
                // A scene removed here in the meantime needs no files.
                if (scene != null)
                {
                    _sceneRepository.AddPreview(scene, File.ReadAllBytes(archive.GetScenePreviewPath(archive.Scene)), true);
                    // Types other than these three get only the preview and any audio comment.
                    switch (scene.Type)
                    {
                        case SceneType.Animation:
                            _sceneRepository.AddAnimation(scene, archive.GetSceneFilePath(archive.Scene), true);
                            break;
                        case SceneType.Picture:
                            _sceneRepository.AddPicture(scene, archive.GetSceneFilePath(archive.Scene), true);
                            break;
                        case SceneType.Video:
                            _sceneRepository.AddVideo(scene, archive.GetSceneFilePath(archive.Scene), true);
                            break;
                    }
                    // The audio comment is optional; a null path means the archive has none.
                    if (archive.GetAudioCommentFilePath(archive.Scene) != null)
                    {
                        _sceneRepository.AddAudioComment(scene, archive.GetAudioCommentFilePath(archive.Scene), true);
                    }
                }
                // Also reached when the scene was null, so a removed scene ends as a success with
                // nothing changed.
                onFinish(AsyncActionResult.Succesfull, null);
            }, message => onFinish(AsyncActionResult.Error, message), null);
        }

        public IEnumerable<SceneFileDownloadParameter> ProcessIncomingLogs(LogRepository incomingLogRepository)
        {
            // After ORDER BY OrderNumber, Last() gives each scene's newest log; deleted scenes are
            // then dropped, and scenes whose id maps to uid 0 are skipped.
            return incomingLogRepository.QueryLog("SELECT * FROM {0} ORDER BY OrderNumber")
                .Where(x => x.EntityType == typeof(SceneQueryable))
                .GroupBy(x => x.EntityKey)
                .Select(x => x.Last())
                .Where(x => x.Type != LogType.Delete)
                .Select(x => x.Data as SceneQueryable)
                .Where(x => ((SceneFlags)x.flags).HasFlag(SceneFlags.Purchased) && x.is_edited == 0 && SceneMapper.IdToUid(new Guid(x.id)) != 0)
                .Select(x => new SceneFileDownloadParameter() { SceneUid = SceneMapper.IdToUid(new Guid(x.id)) })
                .ToList();
        }

        public IEnumerable<SceneFileDownloadParameter> ProcessOutgoingLogs(LogRepository outgoingLogRepository)
        {
            // Scenes created or changed on this device need no download.
            return Enumerable.Empty<SceneFileDownloadParameter>();
        }
    }
}
