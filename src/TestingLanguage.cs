/// <summary>
/// Testing languages: the same fourteen as LanguageTag, uppercased and in a different order, so
/// their numeric values do not match.
/// </summary>
public enum TestingLanguage { EN_US, DE, RU, FR, CS, SK, NO, SV, FI, LV, ES, PT, ZH_CN, PL }
