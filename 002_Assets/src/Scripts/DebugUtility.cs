using UnityEngine;
using Velverix.Utilities;

/// <summary>
/// The game's debug drawing, in world units, handed on to the DebugPainter. A crude circle is an octagon.
/// depthTest is Debug.DrawLine's: the DebugPainter draws over everything.
/// </summary>
public static class DebugUtility
{
    public static void DrawCrudeCircle(Vector2 center, float radius, Color color)
    {
        DebugPainter.DrawOctagon(center, radius, color);
    }

    public static void DrawCrudeCircleTimed(Vector2 center, float radius, Color color, float duration, bool depthTest = false)
    {
        // depthTest is not passed on; DebugPainter draws over everything.
        DebugPainter.DrawOctagon(center, radius, color, duration);
    }

    public static void DrawRect(Rect rect, Color color, bool depthTest = false)
    {
        DebugPainter.DrawRect(rect, color);
    }

    /// <summary>
    /// Points are in world units, as for the other calls here.
    /// </summary>
    public static void DrawScreenLineTimed(Vector2 start, Vector2 end, Color color, float duration)
    {
        DebugPainter.DrawLine(start, end, color, duration);
    }
}
