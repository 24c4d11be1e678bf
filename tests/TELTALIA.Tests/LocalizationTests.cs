using System;
using System.IO;
using GALLANIX.Localization;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Translation by key, with and without a translation table.
    /// </summary>
    public class LocalizationTests
    {
        [Fact]
        public void WithoutATableTheKeyComesBack()
        {
            var localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");
            localizator.LoadTranslation(LanguageTag.de);

            Assert.Equal("Ok_Text_CV_UI_UserControls_WarningDialog", localizator.GetTranslationByKey("Ok_Text_CV_UI_UserControls_WarningDialog"));
        }

        [Fact]
        public void TheLoadedLanguageTranslatesItsKeysOnly()
        {
            string table = Path.Combine(Path.GetTempPath(), "keys-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(table + ".json", "{ \"de\": { \"Open_Text\": \"Öffnen\" } }");
            try
            {
                var localizator = new Localizator(table, table, "");
                Assert.Equal("Open_Text", localizator.GetTranslationByKey("Open_Text"));

                localizator.LoadTranslation(LanguageTag.de);
                Assert.Equal("Öffnen", localizator.GetTranslationByKey("Open_Text"));
                Assert.Equal("Cancel_Text", localizator.GetTranslationByKey("Cancel_Text"));
            }
            finally
            {
                File.Delete(table + ".json");
            }
        }
    }
}
