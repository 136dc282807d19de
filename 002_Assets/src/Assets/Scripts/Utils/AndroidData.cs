/// <summary>
/// Android's system UI; off a device there is no navigation bar.
/// </summary>
public class AndroidData
{
	/// <summary>
	/// Always zero here, so no space is reserved for a navigation bar.
	/// </summary>
	public static int GetNavigationBarHeight()
	{
		return 0;
	}
}
