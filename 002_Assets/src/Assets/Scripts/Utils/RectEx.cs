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
		
		var xMin = Mathf.Min(d.x, original.xMin);
		var xMax = Mathf.Max(d.x, original.xMin);
		var yMin = Mathf.Min(d.y, original.yMin);
		var yMax = Mathf.Max(d.y, original.yMin);
		
		var r = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
		r.center = original.center;
		return r;
	}
}
