/*
 * Stores levels as Level rows through the synchronization service, mapping between entities and
 * rows with one LevelMapper. Adding gives the level a fresh Guid, and removal also clears the
 * SceneLevel links that point to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using SceneLevelQueryable = TELTALIA.Models.Queryable.SceneLevel;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Stores levels in Level.
    /// </summary>
    public class LevelRepository
    {
        private readonly SynchronizationService _syncService;
        private readonly LevelMapper _levelMapper;

        public LevelRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
            _levelMapper = new LevelMapper();
        }

        public IEnumerable<Level> GetAll()
        {
            // Rows come back in rowid order and are mapped into a finished list rather than a
            // deferred query.
            return _syncService.Query<Models.Queryable.Level>("SELECT * FROM Level ORDER BY rowid").Select(x => _levelMapper.ToEntity(x)).ToList();
        }

        public void Add(Level level)
        {
            // Any Id the caller set is replaced, and the new id is written back onto the passed
            // level.
            level.Id = Guid.NewGuid();
            _syncService.Insert(_levelMapper.ToQueryable(level));
        }

        public void Update(Level level)
        {
            _syncService.Update(_levelMapper.ToQueryable(level));
        }

        /// <summary>
        /// Removes the level and takes it off every scene.
        /// </summary>
        public void Remove(Level level)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                // The links go before the level row, so no SceneLevel row is left naming a level
                // that no longer exists.
                _syncService.DeleteMany(_syncService.Query<SceneLevelQueryable>("SELECT * FROM SceneLevel WHERE level_id = @id", new { id = level.Id.ToString() }));
                _syncService.Delete(_levelMapper.ToQueryable(level));
            });
        }
    }
}
