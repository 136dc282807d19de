using UnityEngine;

/// <summary>
/// Scales a match HUD marker with the match camera's zoom, so it keeps its size beside the players.
/// </summary>
public class HUDAdaptToCameraZoom : MonoBehaviour
{
	public tk2dCamera m_camera;
	public float m_referenceZoom = 2f;

	private Vector3 m_startScale;

	private void Awake()
	{
		m_startScale = transform.localScale;
	}

	private void LateUpdate()
	{
		if (m_camera != null)
		{
			// At the reference zoom the start scale is kept; zoom 4 against reference 2 doubles
			// it.
			transform.localScale = m_startScale * (m_camera.ZoomFactor / m_referenceZoom);
		}
	}
}
