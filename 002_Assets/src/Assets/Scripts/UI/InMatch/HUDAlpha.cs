using UnityEngine;

/// <summary>
/// Keeps a HUD widget at its resting alpha while enabled (the score flash disables it and fades back to GetAlpha).
/// </summary>
public class HUDAlpha : MonoBehaviour
{
    public float m_alpha = 0.5f;

    private UIWidget m_widget;

    public float GetAlpha()
    {
        return m_alpha;
    }

    /// <summary>
    /// The widget is fetched on the first Update and cached, then its alpha is reapplied every
    /// frame.
    /// </summary>
    private void Update()
    {
        if (m_widget == null)
        {
            m_widget = GetComponent<UIWidget>();
        }
        m_widget.alpha = m_alpha;
    }
}
