/*
 * Maps each aspect ratio to a reference UI resolution and keeps, once computed, the ratio between
 * that reference height and the real screen height.
 */
using System.Collections.Generic;
using UnityEngine;

public class AspectRatioResolution
{
	/// <summary>
	/// One entry per supported ratio; lookups scan in this order and return the first entry whose
	/// m_aspect matches.
	/// </summary>
	private static List<AspectRatioResolution> resolutions = new List<AspectRatioResolution>
	{
		new AspectRatioResolution(AspectRatio.Aspect16by10, 1280f, 800f),
		new AspectRatioResolution(AspectRatio.Aspect16by9, 1366f, 768f),
		new AspectRatioResolution(AspectRatio.Aspect5by4, 1280f, 1024f),
		new AspectRatioResolution(AspectRatio.Aspect3by2, 1152f, 768f),
		new AspectRatioResolution(AspectRatio.Aspect4by3, 1024f, 768f)
	};

	public AspectRatio m_aspect = AspectRatio.Aspect4by3;

	public float m_aspectWidth = 1024f;

	public float m_aspectHeight = 768f;

	/// <summary>
	/// -1 marks "not computed yet", so the value is worked out on first access and then kept. A
	/// later change of Screen.height does not update it.
	/// </summary>
	private static float m_yGUISizeDifference = -1f;

	public static float GUISizeDifferenceY
	{
		get
		{
			if (m_yGUISizeDifference == -1f)
			{
				AspectRatioResolution aspectResolution = GetAspectResolution(AspectRatios.GetAspectRatio());
				// With 16:9 on a 1080-pixel-high screen this gives 768 / 1080 ≈ 0.711.
				m_yGUISizeDifference = aspectResolution.m_aspectHeight / (float)Screen.height;
			}
			return m_yGUISizeDifference;
		}
	}

	public AspectRatioResolution(AspectRatio aspect, float width, float height)
	{
		m_aspect = aspect;
		m_aspectWidth = width;
		m_aspectHeight = height;
	}

	public static AspectRatioResolution GetAspectResolution(AspectRatio currentAspectRatio)
	{
		for (int i = 0; i < resolutions.Count; i++)
		{
			if (resolutions[i].m_aspect == currentAspectRatio)
			{
				return resolutions[i];
			}
		}
		// A ratio missing from the table gets a new 4:3 instance rather than the list's own entry.
		return new AspectRatioResolution(AspectRatio.Aspect4by3, 1024f, 768f);
	}

	public static List<AspectRatioResolution> GetAspectResolutions()
	{
		// Hands out the shared static list itself, so changes a caller makes to it affect every
		// later lookup.
		return resolutions;
	}
}
