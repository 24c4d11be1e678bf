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
    }
}
