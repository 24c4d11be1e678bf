using System.Text.RegularExpressions;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps tags between the model and the database.
    /// </summary>
    public class TagMapper
    {
        /// <summary>
        /// The built-in tags of the old Tag table were stored by their translation key, words joined
        /// by "_" (e.g. TAG_SKATING); tags made by the user hold their own text.
        /// </summary>
        public static bool IsLegacyKey(string upperCaseTagName)
        {
            return Regex.IsMatch(upperCaseTagName, "^[A-Z0-9]+(_[A-Z0-9]+)+$");
        }

        public Tag2 ToEntity(Queryable.Tag2 row)
        {
            return new Tag2(row.name)
            {
                CanBeRenamed = row.can_be_renamed != 0,
                CanBeRemoved = row.can_be_removed != 0,
                Visible = row.visible != 0,
                SynonymOf = row.synonym_of
            };
        }

        public Queryable.Tag2 ToQueryable(Tag2 tag)
        {
            return new Queryable.Tag2()
            {
                name = tag.Name,
                can_be_renamed = tag.CanBeRenamed ? 1 : 0,
                can_be_removed = tag.CanBeRemoved ? 1 : 0,
                visible = tag.Visible ? 1 : 0,
                synonym_of = tag.SynonymOf
            };
        }
    }
}
