using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace GALLANIX.Localization
{
    /// <summary>
    /// Translates by key from a translation table. A table is a JSON file
    /// "{path}.json" under the streaming assets, mapping each language tag to its texts by key,
    /// e.g. { "de": { "Ok_Text": "OK" } }. A key with no translation in the loaded language is
    /// given back as it is, as is every key when the table is missing.
    /// </summary>
    public class SimpleLocalizator : ILocalizator
    {
        private readonly string _keyTranslationsPath;
        private readonly string _textTranslationsPath;
        private Dictionary<string, string> _keyTranslations;
        private Dictionary<string, string> _textTranslations;

        /// <summary>
        /// The key of protected tables is not used: tables are read as plain JSON. English (US) is
        /// loaded until LoadTranslation picks another language.
        /// </summary>
        public SimpleLocalizator(string keyTranslationsPath, string textTranslationsPath, string key)
        {
            _keyTranslationsPath = keyTranslationsPath;
            _textTranslationsPath = textTranslationsPath;
            LoadTranslation(LanguageTag.en_US);
        }

        public LanguageTag LanguageTag { get; private set; }

        public void LoadTranslation(LanguageTag languageTag)
        {
            LanguageTag = languageTag;
            _keyTranslations = readTable(_keyTranslationsPath, languageTag);
            _textTranslations = readTable(_textTranslationsPath, languageTag);
        }

        public string GetTranslationByKey(string key)
        {
            return translate(_keyTranslations, key);
        }

        /// <summary>
        /// Translates a text that is itself the source-language wording (names of levels, tags).
        /// </summary>
        protected string translateText(string text)
        {
            return translate(_textTranslations, text);
        }

        private static string translate(Dictionary<string, string> table, string key)
        {
            string translation;
            if (key != null && table.TryGetValue(key, out translation))
            {
                return translation;
            }
            return key;
        }

        private static Dictionary<string, string> readTable(string path, LanguageTag languageTag)
        {
            string file = Path.Combine(Application.streamingAssetsPath, path + ".json");
            if (!File.Exists(file))
            {
                return new Dictionary<string, string>();
            }
            var languages = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
            Dictionary<string, string> table;
            return languages.TryGetValue(languageTag.ToString(), out table) ? table : new Dictionary<string, string>();
        }
    }
}
