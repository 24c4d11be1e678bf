using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The notes on a team's calendar.
    /// </summary>
    public interface INoteRepository
    {
        /// <summary>
        /// (added, updated, removed); each raise sets one of them.
        /// </summary>
        event Action<Note, Note, Note> CalendarEventsChanged;

        List<Note> GetBetwen(DateTime fromDate, DateTime toDate, Team team);
        void Add(Note note);
        void Update(Note note);
        void Remove(Note note);
    }
}
