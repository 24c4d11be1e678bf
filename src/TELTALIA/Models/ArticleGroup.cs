using System.Collections.Generic;
using OneOf;

namespace TELTALIA.Models
{
    /// <summary>
    /// A group of articles in a portal; Articles2 holds its nested articles and groups when known.
    /// </summary>
    public class ArticleGroup
    {
        public int Uid { get; set; }

        public string Name { get; set; }

        public List<Article> Articles { get; set; } = new List<Article>();

        public IEnumerable<OneOf<Article, ArticleGroup>> Articles2 { get; set; }
    }
}
