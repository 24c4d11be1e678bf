using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using FileContent = TELTALIA.Models.Queryable.FileContent;
using SceneQueryable = TELTALIA.Models.Queryable.Scene;
using SceneLevelQueryable = TELTALIA.Models.Queryable.SceneLevel;
using SceneTag2Queryable = TELTALIA.Models.Queryable.SceneTag2;
using SceneInPackageQueryable = TELTALIA.Models.Queryable.SceneInPackage;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// Stores scenes in Scene, their tags in SceneTag2 and their levels in SceneLevel. Each file of a
    /// scene is a FileContent row whose file lies at files/{id}{extension of its name} in the data
    /// folder; a new file gets a new row and the old row and file go. A scene from the server has the
    /// id made from its Uid.
    /// </summary>
    public class SceneRepository : ISceneRepository
    {
        private readonly SynchronizationService _syncService;
        private readonly IHCVApplication _application;
        private readonly ISpielfeldModelSerializer _modelSerializer;
        private readonly SceneMapper _sceneMapper;

        public event Action ScenesChanged;
        public event Action<Guid, Guid> IdReplaced;

        public SceneRepository(SynchronizationService syncService, IHCVApplication application, ISpielfeldModelSerializer modelSerializer)
        {
            _syncService = syncService;
            _application = application;
            _modelSerializer = modelSerializer;
            _sceneMapper = new SceneMapper();
        }

        /// <summary>
        /// Scenes that pass every part of the filter that is set: not hidden (unless IncludeHidden),
        /// one of the types, one of the flags (MyFiles also takes the user's own scenes), one of the
        /// levels, a tag of every tag group, and a name containing SearchPattern.
        /// </summary>
        public IEnumerable<Scene> GetFiltered(SceneFilter filter, int userId)
        {
            var scenes = load("SELECT * FROM Scene ORDER BY name", null);
            var levelIds = new HashSet<Guid>(filter.Levels.Select(x => x.Id));
            return scenes.Where(x =>
                (filter.IncludeHidden || !x.IsHidden) &&
                (filter.Types.Count == 0 || filter.Types.Contains(x.Type)) &&
                (filter.Flags.Count == 0 || filter.Flags.Any(f => (x.Flags & f) == f || (f == SceneFlags.MyFiles && x.OwnerId == userId))) &&
                (levelIds.Count == 0 || x.Levels.Any(l => levelIds.Contains(l.Id))) &&
                filter.TagGroups.All(g => x.Tags.Any(t => g.Contains(t, StringComparer.OrdinalIgnoreCase))) &&
                (string.IsNullOrEmpty(filter.SearchPattern) || (x.Name ?? "").IndexOf(filter.SearchPattern, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToList();
        }

        /// <summary>
        /// Null when no scene has this id.
        /// </summary>
        public Scene GetById(Guid id)
        {
            return load("SELECT * FROM Scene WHERE id = @id", new { id = id.ToString() }).FirstOrDefault();
        }

        public Scene GetByUid(long uid)
        {
            return GetById(SceneMapper.UidToId(uid));
        }

        /// <summary>
        /// The user's own visible scenes of the type, which an expired coach's licence limits.
        /// </summary>
        public int GetCustomSceneCount(SceneType type)
        {
            return _syncService.Query<SceneQueryable>("SELECT * FROM Scene WHERE type = @type AND is_hidden = 0",
                new { type = SceneMapper.TypeToString(type) }).Count(x => (x.flags & (int)SceneFlags.MyFiles) != 0);
        }

        public void Add(Scene scene)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) => insert(scene));
            ScenesChanged?.Invoke();
        }

        /// <summary>
        /// Writes the scene's fields, tags and levels; a SceneInPackage only as a scene.
        /// </summary>
        public void Update(Scene scene)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) => update(scene));
            ScenesChanged?.Invoke();
        }

        /// <summary>
        /// Removes the scene with its tags, levels, package places and files.
        /// </summary>
        public void Remove(Scene scene)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) => remove(scene));
            ScenesChanged?.Invoke();
        }

        /// <summary>
        /// Adds, updates and removes scenes in one go; any list may be null.
        /// </summary>
        public void Save(List<Scene> added, List<Scene> updated, List<Scene> removed)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                added?.ForEach(insert);
                updated?.ForEach(update);
                removed?.ForEach(remove);
            });
            ScenesChanged?.Invoke();
        }

        /// <summary>
        /// Moves the scene, with its tags, levels, package places and files, to the id of the server
        /// uid, and gives the scene that id and uid.
        /// </summary>
        public void ReplaceId(Scene scene, long newUid)
        {
            var oldId = scene.Id.ToString();
            var newId = SceneMapper.UidToId(newUid);
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                var row = getRow(scene);
                _syncService.Delete(row);
                row.id = newId.ToString();
                _syncService.Insert(row);
                moveLinks<SceneTag2Queryable>("SceneTag2", oldId, x => x.scene_id = row.id);
                moveLinks<SceneLevelQueryable>("SceneLevel", oldId, x => x.scene_id = row.id);
                moveLinks<SceneInPackageQueryable>("SceneInPackage", oldId, x => x.scene_id = row.id);
            });
            scene.Id = newId;
            scene.Uid = newUid;
            IdReplaced?.Invoke(new Guid(oldId), newId);
            ScenesChanged?.Invoke();
        }

        public void AddPreview(Scene scene, byte[] jpg, bool imported = false)
        {
            setFile(scene, "preview", ".jpg", path => File.WriteAllBytes(path, jpg), imported, (row, id) => row.preview_id = id, row => row.preview_id);
        }

        public byte[] GetPreview(Scene scene)
        {
            var path = GetPreviewPath(scene);
            return path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public string GetPreviewPath(Scene scene)
        {
            return getPath(getRow(scene)?.preview_id);
        }

        /// <summary>
        /// The content of the scene, whatever its type; null when it has none.
        /// </summary>
        public string GetFilePath(Scene scene)
        {
            return getPath(getRow(scene)?.file_id);
        }

        public void AddAnimation(Scene scene, string filePath, bool imported = false)
        {
            setContent(scene, filePath, imported);
        }

        public void AddAnimation(Scene scene, Spielfeld_DataModel animation)
        {
            setFile(scene, "file", ".xml", path => _modelSerializer.Serialize(path, animation), false, (row, id) => row.file_id = id, row => row.file_id);
        }

        /// <summary>
        /// Null when the scene has no animation.
        /// </summary>
        public Spielfeld_DataModel GetAnimation(Scene scene)
        {
            return readAnimation(GetFilePath(scene));
        }

        public string GetAnimationPath(Scene scene)
        {
            return GetFilePath(scene);
        }

        /// <summary>
        /// The animation drawn over a video.
        /// </summary>
        public void AddAnimation2(Scene scene, Spielfeld_DataModel animation)
        {
            setFile(scene, "animation", ".xml", path => _modelSerializer.Serialize(path, animation), false, (row, id) => row.animation_id = id, row => row.animation_id);
        }

        public Spielfeld_DataModel GetAnimation2(Scene scene)
        {
            return readAnimation(getPath(getRow(scene)?.animation_id));
        }

        public void AddPicture(Scene scene, string filePath, bool imported = false)
        {
            setContent(scene, filePath, imported);
        }

        public string GetPicture(Scene scene)
        {
            return GetFilePath(scene);
        }

        public void AddVideo(Scene scene, string filePath, bool imported = false)
        {
            setContent(scene, filePath, imported);
        }

        public string GetVideo(Scene scene)
        {
            return GetFilePath(scene);
        }

        public void AddAudioComment(Scene scene, string mp3Path, bool imported = false)
        {
            setFile(scene, "audio", Path.GetExtension(mp3Path), path => File.Copy(mp3Path, path, true), imported, (row, id) => row.audio_comment_id = id, row => row.audio_comment_id);
        }

        /// <summary>
        /// Null when the scene has no audio comment.
        /// </summary>
        public string GetAudioCommentPath(Scene scene)
        {
            return getPath(getRow(scene)?.audio_comment_id);
        }

        private void insert(Scene scene)
        {
            scene.Id = scene.Uid != 0 ? SceneMapper.UidToId(scene.Uid) : Guid.NewGuid();
            _syncService.Insert(_sceneMapper.ToQueryable(scene, new SceneQueryable()));
            saveTagsAndLevels(scene);
        }

        private void update(Scene scene)
        {
            _syncService.Update(_sceneMapper.ToQueryable(scene, getRow(scene)));
            saveTagsAndLevels(scene);
        }

        private void remove(Scene scene)
        {
            var id = scene.Id.ToString();
            var row = getRow(scene);
            _syncService.DeleteMany(_syncService.Query<SceneTag2Queryable>("SELECT * FROM SceneTag2 WHERE scene_id = @id", new { id = id }));
            _syncService.DeleteMany(_syncService.Query<SceneLevelQueryable>("SELECT * FROM SceneLevel WHERE scene_id = @id", new { id = id }));
            _syncService.DeleteMany(_syncService.Query<SceneInPackageQueryable>("SELECT * FROM SceneInPackage WHERE scene_id = @id", new { id = id }));
            _syncService.Delete(row);
            foreach (var fileId in new[] { row.preview_id, row.file_id, row.audio_comment_id, row.animation_id })
            {
                removeFile(fileId, false);
            }
        }

        /// <summary>
        /// Writes only the tag and level links that changed.
        /// </summary>
        private void saveTagsAndLevels(Scene scene)
        {
            var id = scene.Id.ToString();
            var tags = _syncService.Query<SceneTag2Queryable>("SELECT * FROM SceneTag2 WHERE scene_id = @id", new { id = id });
            var newTags = (scene.Tags ?? new List<string>()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            _syncService.DeleteMany(tags.Where(x => !newTags.Contains(x.tag_name, StringComparer.OrdinalIgnoreCase)).ToList());
            _syncService.InsertMany(newTags.Where(x => !tags.Any(y => y.tag_name.Equals(x, StringComparison.OrdinalIgnoreCase)))
                .Select(x => new SceneTag2Queryable() { scene_id = id, tag_name = x }).ToList());

            var levels = _syncService.Query<SceneLevelQueryable>("SELECT * FROM SceneLevel WHERE scene_id = @id", new { id = id });
            var newLevels = (scene.Levels ?? new List<Level>()).Select(x => x.Id.ToString()).Distinct().ToList();
            _syncService.DeleteMany(levels.Where(x => !newLevels.Contains(x.level_id, StringComparer.OrdinalIgnoreCase)).ToList());
            _syncService.InsertMany(newLevels.Where(x => !levels.Any(y => y.level_id.Equals(x, StringComparison.OrdinalIgnoreCase)))
                .Select(x => new SceneLevelQueryable() { scene_id = id, level_id = x }).ToList());
        }

        private void moveLinks<T>(string table, string oldSceneId, Action<T> move)
        {
            var links = _syncService.Query<T>("SELECT * FROM " + table + " WHERE scene_id = @id", new { id = oldSceneId });
            _syncService.DeleteMany(links);
            links.ForEach(move);
            _syncService.InsertMany(links);
        }

        private void setContent(Scene scene, string filePath, bool imported)
        {
            setFile(scene, "file", Path.GetExtension(filePath), path => File.Copy(filePath, path, true), imported, (row, id) => row.file_id = id, row => row.file_id);
        }

        /// <summary>
        /// Writes a new file for the scene through write, stores its FileContent row and points the
        /// scene's column at it; the file it replaces is removed. Imported files are not logged, so
        /// synchronization does not upload them.
        /// </summary>
        private void setFile(Scene scene, string kind, string extension, Action<string> write, bool imported,
            Action<SceneQueryable, string> setColumn, Func<SceneQueryable, string> getColumn)
        {
            var fileContent = new FileContent() { id = Guid.NewGuid().ToString(), name = scene.Id + "_" + kind + extension };
            var path = getPath(fileContent);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            write(path);

            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                var row = getRow(scene);
                var oldFileId = getColumn(row);
                if (imported)
                {
                    using (var command = transaction.Connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.Insert(fileContent);
                    }
                }
                else
                {
                    _syncService.Insert(fileContent);
                }
                setColumn(row, fileContent.id);
                _syncService.Update(row);
                removeFile(oldFileId, imported);
            });
        }

        private void removeFile(string fileId, bool imported)
        {
            var fileContent = fileId == null ? null : _syncService.Query<FileContent>("SELECT * FROM FileContent WHERE id = @id", new { id = fileId }).FirstOrDefault();
            if (fileContent == null)
            {
                return;
            }
            if (imported)
            {
                _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
                {
                    using (var command = transaction.Connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.Delete(fileContent);
                    }
                });
            }
            else
            {
                _syncService.Delete(fileContent);
            }
            File.Delete(getPath(fileContent));
        }

        private Spielfeld_DataModel readAnimation(string path)
        {
            return path != null && File.Exists(path) ? _modelSerializer.Deserialize(path) : null;
        }

        private string getPath(string fileId)
        {
            var fileContent = fileId == null ? null : _syncService.Query<FileContent>("SELECT * FROM FileContent WHERE id = @id", new { id = fileId }).FirstOrDefault();
            return fileContent == null ? null : getPath(fileContent);
        }

        private string getPath(FileContent fileContent)
        {
            return Path.Combine(_application.AppDataFolder, "files", fileContent.id + Path.GetExtension(fileContent.name));
        }

        private SceneQueryable getRow(Scene scene)
        {
            return _syncService.Query<SceneQueryable>("SELECT * FROM Scene WHERE id = @id", new { id = scene.Id.ToString() }).FirstOrDefault();
        }

        private List<Scene> load(string sql, object parameters)
        {
            var rows = parameters == null ? _syncService.Query<SceneQueryable>(sql) : _syncService.Query<SceneQueryable>(sql, parameters);
            var scenes = rows.Select(x => _sceneMapper.ToEntity<Scene>(x)).ToList();
            SceneDetails.Fill(_syncService, scenes);
            return scenes;
        }
    }
}
