/*
 * Checks that GetTranslationByKey returns the key itself after German is loaded from these paths.
 * Other tests rely on that behaviour when they compare UI text with keys.
 */
using GALLANIX.Localization;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Translation by key, without a translation table.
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
    }
}
