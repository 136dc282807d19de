/*
 * Keeps a BoxCollider at least as large as a widget times a scale factor, growing it each
 * LateUpdate when the widget outgrows it. Without a collider or a widget the component logs a
 * warning and removes itself.
 */
using UnityEngine;

public class UIColliderHandler : MonoBehaviour
{
	public UIWidget m_widget;

	public Vector2 m_colliderScale = new Vector2(1.2f, 1.2f);

	private BoxCollider m_collider;

	private void Awake()
	{
		m_collider = GetComponent<BoxCollider>();
		if (m_collider == null)
		{
			Debug.LogWarning("No collider attached to: " + base.name);
			Object.Destroy(this);
			return;
		}
		if (m_widget == null)
		{
			m_widget = GetComponent<UIWidget>();
		}
		if (m_widget == null)
		{
			Debug.LogWarning("No widget attached to: " + base.name);
			Object.Destroy(this);
			return;
		}
		// The factor is multiplied again here, so the default 1.2 becomes 1.44.
		m_colliderScale *= 1.2f;
	}

	private void LateUpdate()
	{
		// The collider only ever grows. A 100 × 40 widget gives 144 × 57.6 with the default
		// factor.
		if (m_collider.size.x < (float)m_widget.width * m_colliderScale.x || m_collider.size.y < (float)m_widget.height * m_colliderScale.y)
		{
			m_collider.size = new Vector3((float)m_widget.width * m_colliderScale.x, (float)m_widget.height * m_colliderScale.y);
		}
	}
}
