/*
 * Caches the required UISprite and its localSize from Awake; the enable hook makes no change to
 * it.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAdaptToScreen : MonoBehaviour
{
	private UISprite m_sprite;

	private Vector2 m_originalSize = Vector2.zero;

	private void Awake()
	{
		m_sprite = GetComponent<UISprite>();
		m_originalSize = m_sprite.localSize;
	}

	private void OnEnable()
	{
	}
}
