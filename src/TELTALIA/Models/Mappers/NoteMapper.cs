/*
 * Converts calendar notes to and from Note rows, turning the Guid ids into strings and back while
 * copying the date, title, description and colour unchanged.
 */
using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps calendar notes between the model and the database.
    /// </summary>
    public class NoteMapper
    {
        public Note ToEntity(Queryable.Note row)
        {
            // A null team_id is read as Guid.Empty. ToQueryable always writes a Guid string for
            // the team, so this mapper never sets that column to null.
            return new Note()
            {
                Id = new Guid(row.id),
                Date = row.date,
                TeamId = row.team_id == null ? Guid.Empty : new Guid(row.team_id),
                Title = row.title,
                Description = row.description,
                Color = row.color
            };
        }

        public Queryable.Note ToQueryable(Note note)
        {
            return new Queryable.Note()
            {
                id = note.Id.ToString(),
                date = note.Date,
                team_id = note.TeamId.ToString(),
                title = note.Title,
                description = note.Description,
                color = note.Color
            };
        }
    }
}
