/*
 * Adds and removes lines as Line rows in bulk, mapping each through LineMapper with a null second
 * argument.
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
    /// Stores lines in Line; a new line belongs to no team until ITeamRepository.UpdateLinesInTeam.
    /// </summary>
    public class LineRepository : ILineRepository
    {
        private readonly SynchronizationService _syncService;
        private readonly LineMapper _lineMapper;

        public LineRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
            _lineMapper = new LineMapper();
        }

        public void Add(List<Line> lines)
        {
            // Every line gets a new Guid before mapping, replacing any id it had, so the rows and
            // the caller's objects share the new ids.
            lines.ForEach(x => x.Id = Guid.NewGuid());
            _syncService.InsertMany(lines.Select(x => _lineMapper.ToQueryable(x, null)).ToList());
        }

        public void Remove(IEnumerable<Line> lines)
        {
            // Each line is mapped to a row and all are deleted in one DeleteMany call; an empty
            // sequence deletes nothing.
            _syncService.DeleteMany(lines.Select(x => _lineMapper.ToQueryable(x, null)).ToList());
        }
    }
}
