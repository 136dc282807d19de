/*
 * Holds static references to the scene's pitch and rule-check objects and the world-to-screen
 * conversion values, all assigned from outside. It also holds fixed match constants such as 3
 * points for a win, 1 for a draw and a skill cap of 10.
 */
using UnityEngine;

/*
 * A class that holds all active instansiated
 * objects in a game scene.
 */
public class GameGlobals
{
	public static Pitch			Pitch { get; set; }
	public static BallOut		BallOut { get; set; }
	public static FoulCheck		FoulCheck { get; set; }
	public static OffsideCheck	OffsideCheck { get; set; }

	public static float				ToScreenXFactor { get; set; }
	public static float				ToScreenYFactor { get; set; }
	public static Vector2			ScreenOffset { get; set; }
	public static Vector2			WorldOffset { get; set; }

	#region Constants
	public static float GKForceActionTime	{ get { return 5f; } }
	public static int	SkillMax			{ get { return 10; } }
	public static int	PointsDraw			{ get { return 1; } }
	public static int	PointsWin			{ get { return 3; } }

	public static void ResetTimeScale()
	{
		TimeHandler.SetTimeScale( 1f, false );
	}

	#endregion //Constants
}
