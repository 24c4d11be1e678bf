namespace TELTALIA.Models
{
    /// <summary>
    /// The author of an article.
    /// </summary>
    public class Author
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Biography { get; set; }
    }
}
