using System;
using UnityEngine;

/// <summary>
/// An ellipse given by the four (x, z) points where it touches its bounding box: left, top, right
/// and bottom.
/// </summary>
[Serializable]
public class Circle_DataModel : DrawElement
{
    private Vector2[] edges = new Vector2[4];

    public Circle_DataModel CloneMe()
    {
        Circle_DataModel clone = new Circle_DataModel();
        KopiereNach(clone);
        clone.Edges = (Vector2[])this.edges.Clone();
        return clone;
    }

    public Vector2[] Edges { get => edges; set => edges = value; }
}
