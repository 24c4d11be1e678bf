using System;
using UnityEngine;

/// <summary>
/// A four-cornered shape; each corner is an (x, z) point on the ice.
/// </summary>
[Serializable]
public class Square_DataModel : DrawElement
{
    private Vector2[] corners = new Vector2[4];

    public Square_DataModel CloneMe()
    {
        Square_DataModel clone = new Square_DataModel();
        KopiereNach(clone);
        clone.Corners = (Vector2[])this.corners.Clone();
        return clone;
    }

    public Vector2[] Corners { get => corners; set => corners = value; }
}
