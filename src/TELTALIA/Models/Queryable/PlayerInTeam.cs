namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of PlayerInTeam, the link of a player to a team.
    /// </summary>
    public class PlayerInTeam
    {
        public string player_id { get; set; }
        public string team_id { get; set; }
    }
}
