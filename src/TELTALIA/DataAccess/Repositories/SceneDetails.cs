/*
 * Fills the Tags and Levels of already loaded scenes in place. Each call reads the whole Level,
 * SceneTag2 and SceneLevel tables once and matches ids case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// Reads the tags (SceneTag2) and levels (SceneLevel) of scenes into them.
    /// </summary>
    internal static class SceneDetails
    {
        public static void Fill<T>(SynchronizationService syncService, IEnumerable<T> scenes) where T : Scene
        {
            var levelMapper = new LevelMapper();
            var levels = syncService.Query<Models.Queryable.Level>("SELECT * FROM Level")
                .ToDictionary(x => x.id, x => levelMapper.ToEntity(x), StringComparer.OrdinalIgnoreCase);
            var tags = syncService.Query<Models.Queryable.SceneTag2>("SELECT * FROM SceneTag2")
                .ToLookup(x => x.scene_id, StringComparer.OrdinalIgnoreCase);
            var sceneLevels = syncService.Query<Models.Queryable.SceneLevel>("SELECT * FROM SceneLevel")
                .ToLookup(x => x.scene_id, StringComparer.OrdinalIgnoreCase);

            foreach (var scene in scenes)
            {
                var id = scene.Id.ToString();
                // A lookup gives an empty sequence for a missing key, so a scene without links
                // gets empty lists, and any lists it had are replaced.
                scene.Tags = tags[id].Select(x => x.tag_name).ToList();
                // SceneLevel rows that name a level no longer in Level are skipped.
                scene.Levels = sceneLevels[id].Where(x => levels.ContainsKey(x.level_id)).Select(x => levels[x.level_id]).ToList();
            }
        }
    }
}
