namespace GALLANIX.Localization
{
    /// <summary>
    /// Translates by key for the loaded language. The translation tables are protected by a key and
    /// are not part of this code base, so no table is read: every key, and every text, is given back
    /// as it is.
    /// </summary>
    public class SimpleLocalizator : ILocalizator
    {
        /// <summary>
        /// The table paths and their key are kept by the tables' owner; English (US) is loaded until
        /// LoadTranslation picks another language.
        /// </summary>
        public SimpleLocalizator(string keyTranslationsPath, string textTranslationsPath, string key)
        {
            LoadTranslation(LanguageTag.en_US);
        }

        public LanguageTag LanguageTag { get; private set; }

        public void LoadTranslation(LanguageTag languageTag)
        {
            LanguageTag = languageTag;
        }

        public string GetTranslationByKey(string key)
        {
            return key;
        }

        /// <summary>
        /// Translates a text that is itself the source-language wording (names of levels, tags).
        /// </summary>
        protected string translateText(string text)
        {
            return text;
        }
    }
}
