using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class StaticPlayer : MonoBehaviour
{
	private tk2dSprite m_sprite;

	/// <summary>
	/// We need to do this every time we update our sprite, to ensure batching even when there's no support for trim sheets
	/// </summary>
	public void UpdateVisuals(SpriteKit spriteKit)
	{
		if (m_sprite == null)
		{
			m_sprite = GetComponent<tk2dSprite>();
		}
		
		// Switching to sprite 0 and back to the saved id makes it reload that id from the new
		// collection.
		int currentSpriteId = m_sprite.spriteId;
		m_sprite.Collection = spriteKit.SpriteCollection;
		m_sprite.SetSprite(0);
		m_sprite.SetSprite(currentSpriteId);
	}
}
