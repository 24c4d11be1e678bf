/*
 * Contract for a translator that reports its language and returns the translated string for a key.
 */
namespace GALLANIX.Localization
{
    public interface ILocalizator
    {
        LanguageTag LanguageTag { get; }
        string      GetTranslationByKey(string key);
    }
}
