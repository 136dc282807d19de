/*
 * Counts down from a set maximum while running, and shows the time left as a sprite fill and a
 * whole-second label.
 */
using UnityEngine;

public class UITimer : MonoBehaviour 
{
    public UILabel m_label;
    public UISprite m_sprite;

    private float m_countdown;
    private bool m_running = false;
    private float m_maxValue = 1.0f;

    public bool IsDone
    {
        get { return m_countdown <= 0; }
    }

    public float TimeLeft
    {
        get { return m_countdown; }
    }

    public void Setup(float maxTime)
    {
        m_maxValue = maxTime;
        m_countdown = maxTime;

        UpdateVisuals();
    }

    public void Reset()
    {
        m_countdown = m_maxValue;

        UpdateVisuals();
    }

    /// <summary>
    /// Restarts from the maximum but leaves the visuals to the next Update.
    /// </summary>
    public void Activate()
    {
        m_countdown = m_maxValue;
        m_running = true;
    }

    public void Pause(bool pause)
    {
        m_running = !pause;
    }

    private void Update()
    {
        if (m_running)
        {
            m_countdown -= Time.deltaTime;

            if (IsDone)
            {
                m_running = false;
            }

            UpdateVisuals();
        }
    }

    private void UpdateVisuals()
    {
        // With max 10 and 3.2 left, the fill is 0.32 and the label reads 4. Once the count dips
        // below zero, the fill clamps to 0 and the label reads 0.
        m_sprite.fillAmount = Mathf.Clamp01(m_countdown / m_maxValue);
        m_label.text = (Mathf.CeilToInt(m_countdown)).ToString();
    }
}
