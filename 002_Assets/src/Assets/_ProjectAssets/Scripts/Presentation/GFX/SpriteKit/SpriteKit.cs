using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player look: its body texture, the palette the kit colours recolour, its sprite collection and animations.
/// Missing art is a blank placeholder.
/// </summary>
[System.Serializable]
public class SpriteKit
{
	public string					m_spriteKitKey;
	public Texture2D				m_bodyTexture;
	public Texture2D				m_palette;
	public tk2dSpriteCollectionData	m_spriteCollection;

	/// <summary>
	/// Not serialized; only Initialize sets it.
	/// </summary>
	private tk2dSpriteAnimation		m_animationLib;

	public string					SpriteKitKey		{ get { return m_spriteKitKey; } }
	public Texture2D				BodyTexture			{ get { return m_bodyTexture; } }
	public Texture2D				Palette				{ get { return m_palette; } }
	public tk2dSpriteCollectionData	SpriteCollection	{ get { return m_spriteCollection; } }
	public tk2dSpriteAnimation		AnimationLib		{ get { return m_animationLib; } }

	public SpriteKit(string spriteKitKey)
	{
		m_spriteKitKey = spriteKitKey;
	}

	/// <summary>
	/// Takes the animation library; builds the collection (one sprite, the UI's) over the body texture.
	/// </summary>
	public void Initialize(tk2dSpriteAnimation animationLib, string uiSpriteName)
	{
		m_animationLib = animationLib;

		// Missing art becomes a placeholder so the kit still renders, and art that is already
		// assigned is kept.
		if (m_bodyTexture == null)
		{
			m_bodyTexture = new Texture2D(1, 1);
		}
		if (m_palette == null)
		{
			m_palette = CreatePlaceholderPalette();
		}
		if (m_spriteCollection == null)
		{
			// A single sprite covers the whole texture with its pivot at zero; for the
			// placeholder, that is the 1x1 pixel.
			m_spriteCollection = tk2dSpriteCollectionData.CreateFromTexture(m_bodyTexture, tk2dSpriteCollectionSize.ForTk2dCamera(),
				new string[] { uiSpriteName }, new Rect[] { new Rect(0f, 0f, m_bodyTexture.width, m_bodyTexture.height) }, new Vector2[] { Vector2.zero });
		}
	}

	/// <summary>
	/// A pixel of each coloured part's key colour (PaletteColorizer.GetColorFromType), so the kit colours recolour it.
	/// </summary>
	private static Texture2D CreatePlaceholderPalette()
	{
		List<Color> colors = new List<Color>();
		foreach (ESpriteKitColorType type in System.Enum.GetValues(typeof(ESpriteKitColorType)))
		{
			// None and Shirt2 get no pixel, so the palette width is the enum's value count minus
			// those two.
			if (type != ESpriteKitColorType.None && type != ESpriteKitColorType.Shirt2)
			{
				colors.Add(PaletteColorizer.GetColorFromType(type).ToColor());
			}
		}
		Texture2D palette = new Texture2D(colors.Count, 1);
		palette.SetPixels(colors.ToArray());
		palette.Apply();
		return palette;
	}
}
