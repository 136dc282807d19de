/*
 * Two 2D geometry helpers. LineIntersectionPoint uses cross products to find where two segments
 * cross. GetClosestRectSide returns the rectangle edge that an outside point lies furthest beyond.
 */
using UnityEngine;

public static partial class MathHelper
{
    /// <summary>
    /// Where the segments a1-a2 and b1-b2 cross; false when they do not (or are parallel).
    /// </summary>
    public static bool LineIntersectionPoint(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 intersection)
    {
        intersection = Vector2.zero;
        Vector2 a = a2 - a1;
        Vector2 b = b2 - b1;
        // This is the 2D cross product of the two directions. Near zero means the segments are
        // parallel or collinear, so even overlapping collinear segments report no crossing.
        float denominator = a.x * b.y - a.y * b.x;
        if (Mathf.Approximately(denominator, 0f))
        {
            return false;
        }

        Vector2 c = b1 - a1;
        float t = (c.x * b.y - c.y * b.x) / denominator;
        float u = (c.x * a.y - c.y * a.x) / denominator;
        // t and u are fractions along a and b, and both must lie in 0-1. For example, a1 (0,0), a2
        // (2,0), b1 (1,-1), b2 (1,1) give denominator 4 and t = u = 0.5, so the crossing is at
        // (1,0).
        if (t < 0f || t > 1f || u < 0f || u > 1f)
        {
            return false;
        }

        intersection = a1 + a * t;
        return true;
    }

    /// <summary>
    /// The side of the rectangle the outside point lies furthest beyond.
    /// </summary>
    public static void GetClosestRectSide(Rect bounds, Vector2 outsidePoint, out Vector2 lineStart, out Vector2 lineEnd)
    {
        float left = bounds.xMin - outsidePoint.x;
        float right = outsidePoint.x - bounds.xMax;
        float bottom = bounds.yMin - outsidePoint.y;
        float top = outsidePoint.y - bounds.yMax;
        // Each value is how far the point lies past that edge, negative on the inside, and the
        // largest wins. Ties go to left, right, bottom, top in that order. With bounds 0-10 and
        // the point (15,12), the values are -15, 5, -12 and 2, so the right edge is chosen.
        float most = Mathf.Max(Mathf.Max(left, right), Mathf.Max(bottom, top));

        if (most == left)
        {
            lineStart = new Vector2(bounds.xMin, bounds.yMin);
            lineEnd = new Vector2(bounds.xMin, bounds.yMax);
        }
        else if (most == right)
        {
            lineStart = new Vector2(bounds.xMax, bounds.yMin);
            lineEnd = new Vector2(bounds.xMax, bounds.yMax);
        }
        else if (most == bottom)
        {
            lineStart = new Vector2(bounds.xMin, bounds.yMin);
            lineEnd = new Vector2(bounds.xMax, bounds.yMin);
        }
        else
        {
            lineStart = new Vector2(bounds.xMin, bounds.yMax);
            lineEnd = new Vector2(bounds.xMax, bounds.yMax);
        }
    }
}
