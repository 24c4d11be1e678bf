namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Team. original_team_id is the team's own id, or for a copy made for the calendar
    /// the id of the team it was copied from.
    /// </summary>
    public class Team
    {
        public string id { get; set; }
        public string name { get; set; }
        public string original_team_id { get; set; }
    }
}
