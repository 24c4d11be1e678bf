/*
 * Recolors the renderer or text on its own object from three inspector colors chosen by index 1 to
 * 3. It also fades SpriteRenderer or TextMesh alpha to 0.3, or back to 1, while keeping the RGB
 * values. Each method looks up its component on every call, so the object must carry the matching
 * component.
 */
using UnityEngine;

public class ColorSetter : MonoBehaviour
{
    /// <summary>
    /// Scratch copy of the current color; Color is a struct, so the alpha is edited here and the
    /// whole value is written back.
    /// </summary>
    private Color colorAlpha;

    #region Colors While Setting
    public Color Color1 = Color.white;
    public Color Color2 = Color.white;
    public Color Color3 = Color.black;
    /// <summary>
    /// The faded alpha used by both AlphaHalf methods.
    /// </summary>
    private float alphaHalfValue = 0.3f;
    #endregion

    #region What Materials Should Be Setted
    /// <summary>
    /// Index 1, 2 or 3 picks Color1, Color2 or Color3; any other value logs a message and leaves
    /// the color unchanged.
    /// </summary>
    public void SetUnitySpriteColor(int par)
    {
        switch (par)
        {
            case 1:
            transform.GetComponent<SpriteRenderer>().color = Color1;
                break;
            case 2:
            transform.GetComponent<SpriteRenderer>().color = Color2;
                break;
            case 3:
            transform.GetComponent<SpriteRenderer>().color = Color3;
                break;
            default:
                Debug.Log("Achtung diese Farbe wurde noch nicht definiert");
                break;
        }
    }

    public void SetMeshRendererColor(int par)
    {
        switch (par)
        {
            case 1:
                // Renderer.material gives this renderer its own material instance, so other
                // objects sharing the material keep their color.
                transform.GetComponent<MeshRenderer>().material.color = Color1;
                break;
            case 2:
                transform.GetComponent<MeshRenderer>().material.color = Color2;
                break;
            case 3:
                transform.GetComponent<MeshRenderer>().material.color = Color3;
                break;
            default:
                Debug.Log("Achtung diese Farbe wurde noch nicht definiert");
                break;
        }


    }
    public void SetLineRendererColor(int par)
    {
        switch (par)
        {
            case 1:
                // Only startColor is set; the end of the line keeps its current color.
                transform.GetComponent<LineRenderer>().startColor = Color1;
                break;
            case 2:
                transform.GetComponent<LineRenderer>().startColor = Color2;
                break;
            case 3:
                transform.GetComponent<LineRenderer>().startColor = Color3;
                break;
            default:
                Debug.Log("Achtung diese Farbe wurde noch nicht definiert");
                break;
        }
    }
    public void SetMeshRendererColorToTransparent()
    {
        transform.GetComponent<MeshRenderer>().material.color = new Color(0f,0f,0f,0f);
    }
    public void SetUnitySpriteColorAlphaHalf(bool par)
    {
        // Restoring sets alpha to 1 rather than to any earlier alpha, so a sprite that started
        // translucent becomes opaque.
        colorAlpha = this.GetComponent<SpriteRenderer>().color;

        if(par == true)
            colorAlpha.a = alphaHalfValue;
        else
            colorAlpha.a = 1f;

        this.GetComponent<SpriteRenderer>().color = colorAlpha;
    }

    public void SetTextMeshColor(int par)
    {
        switch (par)
        {
            case 1:
                transform.GetComponent<TextMesh>().color = Color1;
                break;
            case 2:
                transform.GetComponent<TextMesh>().color = Color2;
                break;
            case 3:
                transform.GetComponent<TextMesh>().color = Color3;
                break;
            default:
                Debug.Log("Achtung diese Farbe wurde noch nicht definiert");
                break;
        }
    }

    public void SetTextMeshAlphaHalf(bool par)
    {
        colorAlpha = transform.GetComponent<TextMesh>().color;

        if (par == true)
            colorAlpha.a = alphaHalfValue;
        else
            colorAlpha.a = 1f;

        transform.GetComponent<TextMesh>().color = colorAlpha;
    }

    #endregion
}
