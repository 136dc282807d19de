/*
 * Answers device-dependent display choices: 2x UI assets by screen resolution alone, 2x game
 * assets by density plus resolution, and larger player indicators when the reported metrics size
 * is under 7.5. The Android display metrics are fetched once and cached.
 */
using UnityEngine;

public class DeviceDefines
{
	private static AndroidInfo.DisplayMetrics metrics = null;

	private static void InitMetrics()
	{
		if( metrics != null )
		{
			return;
		}

		metrics = AndroidInfo.GetDisplayMetrics();
		Debug.LogWarning( "Metrics: " + metrics.ToString() );
	}

	public static bool Use2xUIAssets()
	{
		InitMetrics();
		return Screen.width >= 2048 && Screen.height >= 1536;
	}

	public static bool Use2xGameAssets()
	{
		InitMetrics();
		return metrics.densityDpi >= 240 && Screen.width >= 1536 && Screen.height >= 1080;
	}

	public static bool UseOversizedPlayerIndicators()
	{
		InitMetrics();
		return metrics.size < 7.5f;
	}
}
