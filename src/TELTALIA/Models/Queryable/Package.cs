namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Package; group_id is the id of the group package, team_id the id of its team.
    /// </summary>
    public class Package
    {
        public string id { get; set; }
        public string group_id { get; set; }
        public string name { get; set; }
        public string owner { get; set; }
        public string description { get; set; }
        public string keypoints { get; set; }
        public string package_type { get; set; }
        public string team_id { get; set; }
    }
}
