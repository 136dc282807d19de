using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints a fixed list of sprites. ArenaBuilder calls this only for dyed stadiums.
/// </summary>
public class StadiumColoredSection : MonoBehaviour {
	/// <summary>
	/// Sprites affected by the color change
	/// </summary>
	public List<tk2dBaseSprite> m_colorAffectedSprites = new List<tk2dBaseSprite>();

	/// <summary>
	/// Sets the color to all affected sprites.
	/// </summary>
	/// <param name="color"></param>
	public void SetColor(Color color)
	{
		foreach(tk2dBaseSprite colorAffectedSprite in m_colorAffectedSprites)
		{
			colorAffectedSprite.color = color;
		}
	}
}
