namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Tag, the table of tags before Tag2.
    /// </summary>
    public class Tag
    {
        public string id { get; set; }
        public string name { get; set; }
        public int can_be_renamed { get; set; }
        public int can_be_removed { get; set; }
    }
}
