namespace TELTALIA.Models
{
    /// <summary>
    /// A tag, known by its name. A synonym names the tag it stands for in SynonymOf; a main tag has none.
    /// </summary>
    public class Tag2
    {
        public Tag2(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool CanBeRemoved { get; set; }

        public bool CanBeRenamed { get; set; }

        public bool Visible { get; set; }

        public string SynonymOf { get; set; }
    }
}
