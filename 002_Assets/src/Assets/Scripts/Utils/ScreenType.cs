/*
 * Gets the forced size from the current aspect ratio's resolution. The physical height adds the
 * navigation bar height to the display metrics height.
 */
using UnityEngine;

public class ScreenType
{
	public static Vector2 GetForcedScreenSize()
	{
		AspectRatioResolution ratio = AspectRatioResolution.GetAspectResolution(AspectRatios.GetAspectRatio());
		
		return new Vector2(ratio.m_aspectWidth, ratio.m_aspectHeight);
	}
	
	public static int GetPhysicalScreenHeight()
	{
		return DisplayMetricsAndroid.HeightPixels + AndroidData.GetNavigationBarHeight();
	}
}
