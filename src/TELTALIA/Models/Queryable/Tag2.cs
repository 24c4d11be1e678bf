namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Tag2. A tag is known by its name; synonym_of names the tag it stands for.
    /// </summary>
    public class Tag2
    {
        public string name { get; set; }
        public int can_be_renamed { get; set; }
        public int can_be_removed { get; set; }
        public int visible { get; set; }
        public string synonym_of { get; set; }
    }
}
