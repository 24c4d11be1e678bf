using System;
using System.IO;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.Helpers
{
    /// <summary>
    /// Builds archives from stored scenes.
    /// </summary>
    public static class ArchiveHelper
    {
        /// <summary>
        /// Writes a single-scene archive of the scene and its files into the folder and returns its path.
        /// </summary>
        public static string GenerateArchiveForScene(Scene scene, int userId, ISceneRepository sceneRepository, string temporaryFolderPath)
        {
            var archive = new HockeyArchive();
            archive.Scene = scene;
            archive.SetSceneFilePath(scene, sceneRepository.GetFilePath(scene));
            archive.SetScenePreviewPath(scene, sceneRepository.GetPreviewPath(scene));
            var audioComment = sceneRepository.GetAudioCommentPath(scene);
            if (audioComment != null)
            {
                archive.SetAudioCommentPath(scene, audioComment);
            }

            var path = Path.Combine(temporaryFolderPath, "scene_" + userId + "_" + Guid.NewGuid() + ".zip");
            archive.Compress(path);
            return path;
        }
    }
}
