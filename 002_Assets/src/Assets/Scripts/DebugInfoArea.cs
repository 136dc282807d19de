/// <summary>
/// The debug read-out of the last shot's force level.
/// </summary>
public static class DebugInfoArea
{
	/// <summary>
	/// Holds the last level set, None until the first.
	/// </summary>
	private static Ball.EShotForce s_shotForceLevel = Ball.EShotForce.None;

	public static void SetShotForceLevel(Ball.EShotForce shotForceLevel)
	{
		s_shotForceLevel = shotForceLevel;
	}
}
