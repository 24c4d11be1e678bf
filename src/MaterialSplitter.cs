/*
 * Shows one cell of a square texture atlas on this object's material by setting the texture scale
 * and offset, then removes this component when SelfDestroy is set. Columns count from the left and
 * rows from the top. Start runs the setup by itself unless SetUpInStart is off, in which case a
 * caller passes the cell to SetUp.
 */
using UnityEngine;

public class MaterialSplitter : MonoBehaviour
{
    public int IndexSpalte;
    public int IndexReihe;
    public int AnzahlSpaltenUndReihen = 5;
    public bool IstIcon;
    public bool SelfDestroy = true;
    public bool SetUpInStart = true;

    void Start()
    {
        if (checkIndexWerteKorrekt(IndexReihe, IndexSpalte) && SetUpInStart)
        {
            SetUp(IndexSpalte, IndexReihe);
        }
    }

    public void SetUp(int parSpalte, int parReihe)
    {
        if (checkIndexWerteKorrekt(parSpalte, parReihe))
        {
            IndexSpalte = parSpalte;
            IndexReihe = parReihe;

            if (GetComponent<Renderer>().material.mainTexture != null)
            {
                float dividor = 1 / (float)AnzahlSpaltenUndReihen;
                if (IstIcon)
                {
                    GetComponent<Renderer>().material.mainTextureScale = new Vector2(dividor, dividor);
                    // Texture offsets start at the bottom, so the row is flipped. With 5 cells per
                    // side, column 2 row 0 gives scale (0.2, 0.2) and offset (0.4, 0.8).
                    GetComponent<Renderer>().material.mainTextureOffset = new Vector2(IndexSpalte * dividor, (AnzahlSpaltenUndReihen - 1 - IndexReihe) * dividor);
                }
                else
                {
                    // Shows only the central half of the cell. For the same cell this gives scale
                    // 0.1 and offset (0.45, 0.85).
                    GetComponent<Renderer>().material.mainTextureScale = new Vector2(dividor / 2, dividor / 2);
                    GetComponent<Renderer>().material.mainTextureOffset = new Vector2(IndexSpalte * dividor + (dividor / 4), (AnzahlSpaltenUndReihen - 1 - IndexReihe) * dividor + (dividor / 4));
                }
            }
            // This runs even when there is no texture, but only after the indices passed the
            // check.
            if (SelfDestroy) { Destroy(this); }
        }
    }

    bool checkIndexWerteKorrekt(int parSpalte, int parReihe)
    {
        // Rejects an index above the last cell and prints a warning, so SetUp then changes
        // nothing.
        if (parSpalte > AnzahlSpaltenUndReihen - 1 || parReihe > AnzahlSpaltenUndReihen - 1)
        {
            print("Achtung, Funktion falsch initialisiert!!");
            return false;
        }
        else { return true; }
    }
}
