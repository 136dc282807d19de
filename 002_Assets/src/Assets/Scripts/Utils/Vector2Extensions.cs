using UnityEngine;

public static class Vector2Extensions
{
	/// <summary>
	/// The vector turned counter-clockwise by the angle in degrees.
	/// </summary>
	public static Vector2 Rotate(this Vector2 vector, float degrees)
	{
		// MathHelper takes radians; for example, 90 degrees becomes about 1.5708.
		return MathHelper.RotateVector(vector, degrees * Mathf.Deg2Rad);
	}
}
