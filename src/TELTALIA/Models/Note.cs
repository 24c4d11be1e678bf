using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// A note on the calendar of a team.
    /// </summary>
    public class Note
    {
        public Guid Id { get; set; }

        public DateTime Date { get; set; }

        public Guid TeamId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Color { get; set; }
    }
}
