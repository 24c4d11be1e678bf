using UnityEngine;

/// <summary>
/// Gives every TextMesh in a tree a font, for languages whose letters the default font lacks.
/// </summary>
public class FontSetter
{
    /// <summary>
    /// Walks the whole tree, hidden objects included; with parNurKinder the root itself is left
    /// out. A null font changes nothing.
    /// </summary>
    public void LoadFontOnThisAndItsChildren(Font parFont, Transform parWurzel, bool parNurKinder)
    {
        if (parFont == null)
        {
            return;
        }
        TextMesh text = parWurzel.GetComponent<TextMesh>();
        if (text != null && !parNurKinder)
        {
            text.font = parFont;
            // A TextMesh draws its letters from the font's texture, which comes with its material.
            text.GetComponent<Renderer>().material = parFont.material;
        }
        foreach (Transform kind in parWurzel)
        {
            LoadFontOnThisAndItsChildren(parFont, kind, false);
        }
    }
}
