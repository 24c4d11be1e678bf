using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The scenes of the library and their files (preview, content, overlay animation, audio comment).
    /// Files passed in are copied; imported = true marks content that came from the server, which
    /// is stored without being queued for upload.
    /// </summary>
    public interface ISceneRepository
    {
        event Action ScenesChanged;

        /// <summary>
        /// (old id, new id) after ReplaceId.
        /// </summary>
        event Action<Guid, Guid> IdReplaced;

        IEnumerable<Scene> GetFiltered(SceneFilter filter, int userId);
        Scene GetById(Guid id);
        Scene GetByUid(long uid);
        int GetCustomSceneCount(SceneType type);

        void Add(Scene scene);
        void Update(Scene scene);
        void Remove(Scene scene);
        void Save(List<Scene> added, List<Scene> updated, List<Scene> removed);
        void ReplaceId(Scene scene, long newUid);

        void AddPreview(Scene scene, byte[] jpg, bool imported = false);
        byte[] GetPreview(Scene scene);
        string GetPreviewPath(Scene scene);
        string GetFilePath(Scene scene);
        void AddAnimation(Scene scene, string filePath, bool imported = false);
        void AddAnimation(Scene scene, Spielfeld_DataModel animation);
        Spielfeld_DataModel GetAnimation(Scene scene);
        string GetAnimationPath(Scene scene);
        void AddAnimation2(Scene scene, Spielfeld_DataModel animation);
        Spielfeld_DataModel GetAnimation2(Scene scene);
        void AddPicture(Scene scene, string filePath, bool imported = false);
        string GetPicture(Scene scene);
        void AddVideo(Scene scene, string filePath, bool imported = false);
        string GetVideo(Scene scene);
        void AddAudioComment(Scene scene, string mp3Path, bool imported = false);
        string GetAudioCommentPath(Scene scene);
    }
}
