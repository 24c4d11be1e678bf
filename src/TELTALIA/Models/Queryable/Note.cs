using System;

namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Note, a note on a team's calendar.
    /// </summary>
    public class Note
    {
        public string id { get; set; }
        public DateTime date { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string team_id { get; set; }
        public string color { get; set; }
    }
}
