/*
 * Greys out or restores a button: Activate toggles its collider and sets the alpha of known child
 * graphics through their ColorSetter, and Awake calls Activate(true) so each button starts
 * enabled.
 */
using UnityEngine;

public class ButtonActivator : MonoBehaviour
{
    private void Awake()
    {
        Activate(true);
    }

    /// <summary>
    /// true enables the collider and sets alpha to 1; false disables it and applies the ColorSetter
    /// fade alpha. Missing children are skipped, but each child that is found must carry a
    /// ColorSetter.
    /// </summary>
    public void Activate(bool par)
    {
        if (par)
        {
            // Only the collider on this object itself is toggled; colliders on children keep their
            // state.
            if (transform.GetComponent<Collider>() != null)
                transform.GetComponent<Collider>().enabled = true;

            if (transform.Find("Graphic") != null)
                transform.Find("Graphic").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
            if (transform.Find("Graphic1") != null)
                transform.Find("Graphic1").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
            if (transform.Find("Graphic2") != null)
                transform.Find("Graphic2").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);

            // Text is the only child faded through the TextMesh path; every Graphic and Sprite
            // child uses the SpriteRenderer path.
            if (transform.Find("Text") != null)
                transform.Find("Text").GetComponent<ColorSetter>().SetTextMeshAlphaHalf(false);

            if (transform.Find("Sprite") != null)
                transform.Find("Sprite").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
            if (transform.Find("Sprite1") != null)
                transform.Find("Sprite1").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
            if (transform.Find("Sprite2") != null)
                transform.Find("Sprite2").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(false);
        }
        else
        {
            // The inactive path mirrors the active one name for name, so a new child name has to
            // be added to both.
            if (transform.GetComponent<Collider>() != null)
                transform.GetComponent<Collider>().enabled = false;

            if (transform.Find("Graphic") != null)
                transform.Find("Graphic").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
            if (transform.Find("Graphic1") != null)
                transform.Find("Graphic1").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
            if (transform.Find("Graphic2") != null)
                transform.Find("Graphic2").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);

            if (transform.Find("Text") != null)
                transform.Find("Text").GetComponent<ColorSetter>().SetTextMeshAlphaHalf(true);

            if (transform.Find("Sprite") != null)
                transform.Find("Sprite").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
            if (transform.Find("Sprite1") != null)
                transform.Find("Sprite1").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
            if (transform.Find("Sprite2") != null)
                transform.Find("Sprite2").GetComponent<ColorSetter>().SetUnitySpriteColorAlphaHalf(true);
        }
    }
}
