namespace GALLANIX.Localization
{
    /// <summary>
    /// A language the user can pick: its tag and the name it is listed under. Two languages are
    /// equal when their tags are.
    /// </summary>
    public class Language
    {
        public Language(LanguageTag tag, string name)
        {
            Tag = tag;
            Name = name;
        }

        public LanguageTag Tag { get; }
        public string Name { get; }

        public override bool Equals(object obj)
        {
            return obj is Language language && language.Tag == Tag;
        }

        public override int GetHashCode()
        {
            return Tag.GetHashCode();
        }
    }
}
