/*
 * Nine placement anchors: Center, then the eight edge and corner positions listed clockwise
 * starting from the top left.
 */
using System.Diagnostics.CodeAnalysis;
using Noesis;
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    public enum PlacementPosition
    {
        Center,
        LeftTop,
        CenterTop,
        RightTop,
        RightCenter,
        RightBottom,
        CenterBottom,
        LeftBottom,
        LeftCenter,
    }
}
