/*
 * Returns the axis-aligned bounds of a rect rotated about its min corner, re-centred on the
 * original centre.
 */
using UnityEngine;

public static class RectEx
{
	public static Rect Rotate(this Rect original, Quaternion rotation)
	{
		var a = new Vector3(original.xMax, original.yMax, 0) - new Vector3(original.xMin, original.yMin, 0);
		
		var m = new Matrix4x4 ();
		
		m.SetTRS(Vector3.zero, rotation, Vector3.one);
		
		var d = m.MultiplyVector(a);
		
		d = new Vector3(original.xMin, original.yMin, 0) + d;
		
		var b = new Vector3(original.xMin, original.yMin, 0) + m.MultiplyVector(new Vector3(original.width, 0, 0));
		var c = new Vector3(original.xMin, original.yMin, 0) + m.MultiplyVector(new Vector3(0, original.height, 0));
		
		// Example: 90 degrees about z on a 2x1 rect at the origin gives corners (0,2), (-1,0) and
		// (-1,2). The bounds are therefore 1x2, moved back to centre (1, 0.5).
		var xMin = Mathf.Min(Mathf.Min(d.x, original.xMin), Mathf.Min(b.x, c.x));
		var xMax = Mathf.Max(Mathf.Max(d.x, original.xMin), Mathf.Max(b.x, c.x));
		var yMin = Mathf.Min(Mathf.Min(d.y, original.yMin), Mathf.Min(b.y, c.y));
		var yMax = Mathf.Max(Mathf.Max(d.y, original.yMin), Mathf.Max(b.y, c.y));
		
		var r = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
		r.center = original.center;
		return r;
	}
}
