/*
 * Where a layout manager anchors an element: one horizontal and one vertical flag, tested bit by
 * bit (AlignmentLayoutManager, StackLayoutManager), plus the named combinations the screens use.
 */
using System;

namespace HUD
{
    [Flags]
    public enum Alignment
    {
        Left = 1,
        Right = 2,
        HorizontalCenter = 4,
        Top = 8,
        Bottom = 16,
        VerticalCenter = 32,

        Center = HorizontalCenter | VerticalCenter,
        TopLeft = Top | Left,
        TopCenter = Top | HorizontalCenter,
        CenterLeft = VerticalCenter | Left,
        CenterRight = VerticalCenter | Right,
        BottomLeft = Bottom | Left,
        BottomCenter = Bottom | HorizontalCenter,
        BottomRight = Bottom | Right,
    }
}
