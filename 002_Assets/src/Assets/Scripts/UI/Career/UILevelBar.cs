using System;
using UnityEngine;

/// <summary>
/// The manager's level and his experience toward the next level as a growing bar.
/// </summary>
public class UILevelBar : UIAnimationScale
{
    public UILabel m_levelLabel;
    public UILabel m_experienceLabel;

    private int m_startLength;

    // The bar grows from the previous experience (from empty after a level up) to the manager's experience now;
    // instant shows it at once, an onDone plays it at once.
    public void Setup(ManagerData data, int previousExperience, bool instant, bool levelChanged = false, Action onDone = null)
    {
        // The current level's experience range. The label shows progress within it, e.g. start
        // 100, next 250 and experience 160 give "60/150".
        int levelStart = ManagerData.GetExperienceForLevel(data.level);
        int levelEnd = ManagerData.GetExperienceForLevel(data.level + 1);

        m_levelLabel.text = data.level.ToString();
        m_experienceLabel.text = (data.experience - levelStart) + "/" + (levelEnd - levelStart);

        m_animationGoal = ToLength(data.experience, levelStart, levelEnd);
        // After a level up, the previous experience belongs to the old level, so the bar starts
        // empty.
        m_startLength = levelChanged ? 0 : ToLength(previousExperience, levelStart, levelEnd);

        if (instant)
        {
            Instant();
        }
        else
        {
            ResetAnimation();
            // Without onDone, the bar is reset and waits for Play.
            if (onDone != null)
            {
                Play(onDone);
            }
        }
    }

    public void Play()
    {
        Play(null);
    }

    public override void ResetAnimation()
    {
        if (m_sprite == null)
        {
            m_sprite = GetComponent<UISprite>();
        }
        m_sprite.SetDimensions(m_horizontal ? m_startLength : m_sprite.width, m_horizontal ? m_sprite.height : m_startLength);
    }

    private int ToLength(int experience, int levelStart, int levelEnd)
    {
        // For example, a full length of 200 and experience 160 in 100..250 give 0.4 * 200 = 80.
        // Equal bounds show a full bar.
        return levelEnd > levelStart ? Mathf.RoundToInt(m_fullLength * Mathf.Clamp01((float)(experience - levelStart) / (levelEnd - levelStart))) : m_fullLength;
    }
}
