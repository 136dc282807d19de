using UnityEngine;

/// <summary>
/// The device's display as Android reports it; off a device, the screen at Android's default density.
/// </summary>
public class AndroidInfo
{
	public class DisplayMetrics
	{
		public int densityDpi;
		// diagonal in inches
		public float size;

		public override string ToString()
		{
			return "densityDpi " + densityDpi + ", size " + size;
		}
	}

	public static DisplayMetrics GetDisplayMetrics()
	{
		DisplayMetrics metrics = new DisplayMetrics();
		// 160 dpi is Android's baseline density, so size is the pixel diagonal / 160. For example,
		// 1280 x 800 gives about 9.4.
		metrics.densityDpi = 160;
		metrics.size = Mathf.Sqrt( Screen.width * Screen.width + Screen.height * Screen.height ) / metrics.densityDpi;
		return metrics;
	}
}
