using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTALIA.Models
{
    /// <summary>
    /// A main tag with every tag that stands for it.
    /// </summary>
    public class TagWithSynonyms
    {
        public TagWithSynonyms(Tag2 tag, IEnumerable<Tag2> synonyms)
        {
            Tag = tag;
            Synonyms = synonyms;
        }

        public Tag2 Tag { get; }

        public IEnumerable<Tag2> Synonyms { get; }

        public IEnumerable<string> GetSynonymsWithMainTag()
        {
            return new[] { Tag.Name }.Concat(Synonyms.Select(x => x.Name));
        }

        /// <summary>
        /// Whether any of the names is this tag or one of its synonyms, ignoring case as the database does.
        /// </summary>
        public bool ContainsAny(IEnumerable<string> tagNames)
        {
            return tagNames.Any(name => GetSynonymsWithMainTag().Contains(name, StringComparer.OrdinalIgnoreCase));
        }
    }
}
