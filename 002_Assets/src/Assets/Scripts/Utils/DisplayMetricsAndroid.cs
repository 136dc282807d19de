using UnityEngine;

/// <summary>
/// The display's metrics as Android reports them; off a device, those of the screen.
/// </summary>
public class DisplayMetricsAndroid
{
	/// <summary>
	/// Same as Screen.height, the current screen height in pixels.
	/// </summary>
	public static int HeightPixels
	{
		get { return Screen.height; }
	}
}
