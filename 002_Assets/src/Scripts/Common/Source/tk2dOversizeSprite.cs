/*
 * Applies m_scale to a tk2dSprite on enable, but only when
 * DeviceDefines.UseOversizedPlayerIndicators() returns true. Without a sprite, or when that check
 * is false, the component removes itself during Awake.
 */
using UnityEngine;

public class tk2dOversizeSprite : MonoBehaviour
{
	public tk2dSprite m_sprite;

	public Vector3 m_scale = Vector3.one;

	private void Awake()
	{
		if (m_sprite == null)
		{
			m_sprite = GetComponent<tk2dSprite>();
		}
		if (m_sprite == null)
		{
			Debug.LogError("No tk2dSprite!");
			// Disabling first keeps OnEnable, which runs right after Awake, from using the missing
			// sprite, because Destroy only takes effect at the end of the frame.
			enabled = false;
			Object.Destroy(this);
		}
		else if (!DeviceDefines.UseOversizedPlayerIndicators())
		{
			enabled = false;
			Object.Destroy(this);
		}
	}

	private void OnEnable()
	{
		m_sprite.scale = m_scale;
	}
}
