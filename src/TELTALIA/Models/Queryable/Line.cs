namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Line: a team's line, with the id of the player in each position.
    /// </summary>
    public class Line
    {
        public string id { get; set; }
        public string team_id { get; set; }
        public string name { get; set; }
        public string color { get; set; }
        public string goaltender { get; set; }
        public string left_defender { get; set; }
        public string right_defender { get; set; }
        public string left_wing { get; set; }
        public string center { get; set; }
        public string right_wing { get; set; }
    }
}
