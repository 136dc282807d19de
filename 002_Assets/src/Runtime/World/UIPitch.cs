using UnityEngine;

/// <summary>
/// The pitch's drawn extent (from PitchBuilder) and the arena's around it (from ArenaBuilder), for the camera.
/// </summary>
public class UIPitch : MonoBehaviour
{
	/// <summary>
	/// Used until the builders call the setters; both start alike, so CompleteBounds starts as the
	/// pitch alone.
	/// </summary>
	private Rect m_pitchBounds = new Rect(0f, 0f, 65f, 100f);
	private Rect m_arenaBounds = new Rect(0f, 0f, 65f, 100f);

	public Rect PitchBounds { get { return m_pitchBounds; } }

	/// <summary>
	/// The pitch and the arena together.
	/// </summary>
	public Rect CompleteBounds
	{
		get
		{
			return Rect.MinMaxRect(Mathf.Min(m_pitchBounds.xMin, m_arenaBounds.xMin), Mathf.Min(m_pitchBounds.yMin, m_arenaBounds.yMin),
				Mathf.Max(m_pitchBounds.xMax, m_arenaBounds.xMax), Mathf.Max(m_pitchBounds.yMax, m_arenaBounds.yMax));
		}
	}

	public void SetPitchBounds(Bounds bounds)
	{
		// Only x and y of the bounds are kept; z is dropped.
		m_pitchBounds = Rect.MinMaxRect(bounds.min.x, bounds.min.y, bounds.max.x, bounds.max.y);
	}

	public void SetArenaBounds(Rect arenaBounds)
	{
		m_arenaBounds = arenaBounds;
	}
}
