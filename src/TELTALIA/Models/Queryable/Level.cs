namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Level.
    /// </summary>
    public class Level
    {
        public string id { get; set; }
        public string name { get; set; }
        public int can_be_renamed { get; set; }
        public int can_be_removed { get; set; }
    }
}
