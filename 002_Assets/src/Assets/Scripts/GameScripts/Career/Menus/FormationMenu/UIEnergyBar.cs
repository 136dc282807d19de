using UnityEngine;

/// <summary>
/// The team's energy as a growing bar (0-100), with its percentage and a warning when it runs low.
/// </summary>
public class UIEnergyBar : UIAnimationScale
{
    public UILabel m_percentLabel;
    public GameObject m_dangerLabel;
    public float m_dangerLevel = 50f;

    #region Level
    public void SetLevel(float level)
    {
        // -1 as from keeps the bar's current length.
        SetLevel(-1f, level, false);
    }

    public void SetLevel(float level, bool instant)
    {
        SetLevel(-1f, level, instant);
    }

    // from < 0 keeps the bar where it is; the bar then grows to the level when played.
    public void SetLevel(float from, float level, bool instant)
    {
        if (from >= 0f)
        {
            SetLength(ToLength(from));
        }

        // Only the goal; the bar reaches it when played, or at once if instant.
        m_animationGoal = ToLength(level);

        if (m_percentLabel != null)
        {
            // The label shows the target at once, while the bar may still be growing.
            m_percentLabel.text = Mathf.RoundToInt(level) + "%";
        }

        if (m_dangerLabel != null)
        {
            // Strictly below: at exactly m_dangerLevel no warning shows.
            m_dangerLabel.SetActive(level < m_dangerLevel);
        }

        if (instant)
        {
            Instant();
        }
    }

    public void HideDangerLabel()
    {
        if (m_dangerLabel != null)
        {
            m_dangerLabel.SetActive(false);
        }
    }
    #endregion

    #region Animation
    public void Play()
    {
        Play(null);
    }

    // Starts from empty, keeping the level set.
    public override void ResetAnimation()
    {
        SetLength(0);
    }

    private int ToLength(float level)
    {
        // With a full length of 200, level 75 gives 150; levels below 0 or above 100 give empty or
        // full.
        return Mathf.RoundToInt(m_fullLength * Mathf.Clamp01(level / 100f));
    }

    private void SetLength(int length)
    {
        // The sprite is fetched on first use if it was not assigned.
        if (m_sprite == null)
        {
            m_sprite = GetComponent<UISprite>();
        }

        if (m_horizontal)
        {
            m_sprite.SetDimensions(length, m_sprite.height);
        }
        else
        {
            m_sprite.SetDimensions(m_sprite.width, length);
        }
    }
    #endregion
}
