/*
 * Reads and writes a team's calendar notes and reports each write after it is stored. The event's
 * three arguments are the added, updated and removed note, with only one of them set per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using NoteQueryable = TELTALIA.Models.Queryable.Note;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// Stores calendar notes in Note; changes are reported through CalendarEventsChanged.
    /// </summary>
    public class NoteRepository : INoteRepository
    {
        private readonly SynchronizationService _syncService;
        private readonly NoteMapper _noteMapper;

        public event Action<Note, Note, Note> CalendarEventsChanged;

        public NoteRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
            _noteMapper = new NoteMapper();
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public List<Note> GetBetwen(DateTime fromDate, DateTime toDate, Team team)
        {
            // The bounds are passed as given, time of day included, and only notes of the given
            // team match.
            return _syncService.Query<NoteQueryable>("SELECT * FROM Note WHERE date >= @fromDate AND date <= @toDate AND team_id = @teamId",
                new { fromDate = fromDate, toDate = toDate, teamId = team.Id.ToString() }).Select(x => _noteMapper.ToEntity(x)).ToList();
        }

        public void Add(Note note)
        {
            // A new Guid replaces any id the caller set, so the event carries the note with its
            // stored id.
            note.Id = Guid.NewGuid();
            _syncService.Insert(_noteMapper.ToQueryable(note));
            CalendarEventsChanged?.Invoke(note, null, null);
        }

        public void Update(Note note)
        {
            _syncService.Update(_noteMapper.ToQueryable(note));
            // Handlers get the note in the second slot, with its row already written.
            CalendarEventsChanged?.Invoke(null, note, null);
        }

        public void Remove(Note note)
        {
            _syncService.Delete(_noteMapper.ToQueryable(note));
            // Raised after the delete, with the note in the third slot.
            CalendarEventsChanged?.Invoke(null, null, note);
        }
    }
}
