namespace GALLANIX.Localization
{
    /// <summary>
    /// A language the user can pick: its tag and the name it is listed under.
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
    }
}
