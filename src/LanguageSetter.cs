using System.Collections.Generic;
using GALLANIX.Localization;
using UnityEngine;

/// <summary>
/// Translates the board's labels. Every TextMesh below CREATOR whose scene text is a translation
/// key of the creator ("Creator_...") shows the translation of that key in the loaded language.
/// </summary>
public class LanguageSetter : Singleton<LanguageSetter>
{
    private const string SCHLUESSEL_ANFANG = "Creator_";

    private ILocalizator localizator;
    private Dictionary<TextMesh, string> schluessel;

    public ILocalizator GetLocalizator()
    {
        return localizator;
    }

    public void UpdateGUItoLoadedLanguageIn(ILocalizator par)
    {
        localizator = par;
        if (schluessel == null)
        {
            // The keys are read once, before any label shows a translation.
            schluessel = new Dictionary<TextMesh, string>();
            schluesselSammeln(transform);
        }
        foreach (KeyValuePair<TextMesh, string> label in schluessel)
        {
            label.Key.text = par.GetTranslationByKey(label.Value);
        }
    }

    /// <summary>
    /// Walks the whole tree, hidden GUI groups included.
    /// </summary>
    private void schluesselSammeln(Transform par)
    {
        TextMesh text = par.GetComponent<TextMesh>();
        if (text != null && text.text.StartsWith(SCHLUESSEL_ANFANG))
        {
            schluessel[text] = text.text;
        }
        foreach (Transform kind in par)
        {
            schluesselSammeln(kind);
        }
    }
}
