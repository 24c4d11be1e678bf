using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GALLANIX.Localization
{
    /// <summary>
    /// The application's translator: texts by key, by their source wording and by enum value,
    /// and the languages the user can pick.
    /// </summary>
    public class Localizator : SimpleLocalizator
    {
        public Localizator(string keyTranslationsPath, string textTranslationsPath, string key)
            : base(keyTranslationsPath, textTranslationsPath, key)
        {
        }

        /// <summary>
        /// The culture name of a tag, e.g. "en-US" for en_US and "de" for de.
        /// </summary>
        public static string LanguageTagToString(LanguageTag languageTag)
        {
            return languageTag.ToString().Replace('_', '-');
        }

        public string GetTranslation(string text)
        {
            return translateText(text);
        }

        /// <summary>
        /// Looks up the key "{enum type}_{value}", e.g. "LanguageTag_de".
        /// </summary>
        public string GetTranslationForEnum<T>(T value)
        {
            return GetTranslationByKey(typeof(T).Name + "_" + value);
        }

        /// <summary>
        /// Every language of LanguageTag, named in that language.
        /// </summary>
        public List<Language> GetSupportedLanguages()
        {
            return Enum.GetValues(typeof(LanguageTag)).Cast<LanguageTag>()
                .Select(x => new Language(x, new CultureInfo(LanguageTagToString(x)).NativeName))
                .ToList();
        }
    }
}
