/*
 * Shows one lineup player on the pitch. Setup stores the player and team, fills the labels, and
 * draws the energy bar. UpdateEnergy later resizes the bar, either at once or grown over time by
 * GrowRoutine. Taps go out through the shared static EventOnClicked, but only while IsInteractable
 * is true.
 */
using System;
using UnityEngine;

/// <summary>
/// A player's card on the pitch of the formation screens: shirt number, name and energy. A tap raises EventOnClicked.
/// </summary>
public class UIPlayerCard : MonoBehaviour
{
    public static Action<UIPlayerCard> EventOnClicked = null;

    public UILabel m_nameLabel;
    public UILabel m_shirtNumberLabel;
    public UISprite m_energySprite;
    public GameObject m_selection;

    /// <summary>
    /// -1 until the first energy update. That update stores the sprite's laid-out width as the
    /// full-energy width, and later widths are fractions of it.
    /// </summary>
    private int m_energyWidth = -1;

    public PlayerData PlayerData { get; private set; }
    public FullTeamData TeamData { get; private set; }
    public bool IsInteractable { get; set; }

    public void Setup(PlayerData player, FullTeamData team)
    {
        PlayerData = player;
        TeamData = team;
        m_nameLabel.text = player.GetFullName(true, true);
        m_shirtNumberLabel.text = player.shirtNumber.ToString();
        SetSelected(false);
        UpdateEnergy(false);
    }

    public void SetSelected(bool selected)
    {
        m_selection.SetActive(selected);
    }

    // The energy bar's width for the player's energy, grown over a quarter second when animated.
    public void UpdateEnergy(bool animate)
    {
        if (m_energyWidth < 0)
        {
            m_energyWidth = m_energySprite.width;
        }
        // For example, a full width of 120 and an energy of 0.5 give 60. Energy is clamped to 0-1,
        // so a value above one still gives 120.
        int width = Mathf.RoundToInt(m_energyWidth * Mathf.Clamp01(PlayerData.DynamicInfo.GetEnergyPercentage()));
        if (animate)
        {
            // Stopping any running grow keeps two routines from fighting over the width. The new
            // one starts from wherever the bar stands now.
            StopAllCoroutines();
            StartCoroutine(GrowRoutine(m_energySprite.width, width, 0.25f));
        }
        else
        {
            m_energySprite.SetDimensions(width, m_energySprite.height);
        }
    }

    private System.Collections.IEnumerator GrowRoutine(int from, int to, float duration)
    {
        // Each frame sets the lerped width. The final line snaps to the exact target, since time
        // seldom lands on duration. A zero duration skips the loop entirely.
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            m_energySprite.SetDimensions(Mathf.RoundToInt(Mathf.Lerp(from, to, time / duration)), m_energySprite.height);
            yield return null;
        }
        m_energySprite.SetDimensions(to, m_energySprite.height);
    }

    private void OnClick()
    {
        if (IsInteractable && EventOnClicked != null)
        {
            EventOnClicked(this);
        }
    }
}
