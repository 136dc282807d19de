using UnityEngine;

/// <summary>
/// Where a player's collision point lies under the frame an animation shows: at his feet, moved along the body
/// for dives and slides; a goalkeeper's dive or jump also gives the rectangle the ball bounces off.
/// </summary>
public static class CollisionPointOffsetter
{
	public static Vector2 GetOffset(string animationName, Bounds spriteBounds, out Rect? bounceRect)
	{
		bounceRect = null;
		// A null name matches nothing, so the point stays at the feet with no bounce rect.
		string name = animationName == null ? string.Empty : animationName.ToLower();
		bool goalie = name.StartsWith("goalie");

		// Checked before jump, so a goalie animation naming both gets the dive offset.
		if (name.Contains("dive") || name.Contains("slide"))
		{
			if (goalie)
			{
				bounceRect = new Rect(spriteBounds.min.x, spriteBounds.min.y, spriteBounds.size.x, spriteBounds.size.y);
			}
			// Only x moves, to the sprite's centre; y stays 0.
			return new Vector2(spriteBounds.center.x, 0f);
		}
		if (goalie && name.Contains("jump"))
		{
			bounceRect = new Rect(spriteBounds.min.x, spriteBounds.min.y, spriteBounds.size.x, spriteBounds.size.y);
		}
		return Vector2.zero;
	}
}
