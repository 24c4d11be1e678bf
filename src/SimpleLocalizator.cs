using System.Collections.Generic;
using GALLANIX.Localization;
using UnityEngine;

/// <summary>
/// A plain localizator for starting the board on its own. It reads two text resources: the keys,
/// one a line, and the translations, the line of the same number holding one column per
/// LanguageTag, separated by tabs. A key without a translation is given back as it is.
/// </summary>
public class SimpleLocalizator : ILocalizator
{
    private readonly string[] schluesselZeilen;
    private readonly string[] textZeilen;
    private readonly Dictionary<string, string> uebersetzungen = new Dictionary<string, string>();

    /// <summary>
    /// The third argument is not used: these tables are plain text.
    /// </summary>
    public SimpleLocalizator(string parSchluesselPfad, string parTextPfad, string parSchluessel)
    {
        schluesselZeilen = zeilen(parSchluesselPfad);
        textZeilen = zeilen(parTextPfad);
    }

    private static string[] zeilen(string parPfad)
    {
        TextAsset tabelle = Resources.Load<TextAsset>(parPfad);
        return tabelle == null ? new string[0] : tabelle.text.Replace("\r", "").Split('\n');
    }

    public LanguageTag LanguageTag { get; private set; }

    public void LoadTranslation(LanguageTag par)
    {
        LanguageTag = par;
        uebersetzungen.Clear();
        for (int i = 0; i < schluesselZeilen.Length && i < textZeilen.Length; i++)
        {
            string[] spalten = textZeilen[i].Split('\t');
            if ((int)par < spalten.Length && spalten[(int)par].Length > 0)
            {
                uebersetzungen[schluesselZeilen[i]] = spalten[(int)par];
            }
        }
    }

    public string GetTranslationByKey(string parKey)
    {
        string text;
        return uebersetzungen.TryGetValue(parKey, out text) ? text : parKey;
    }
}
