using System;
using UnityEngine;

/// <summary>
/// A player's row in the squad list of the formation screens: shirt number, name, position, skill and energy,
/// coloured by lineup state (starting, benched, unavailable). A tap raises EventOnClicked.
/// </summary>
public class UIFormationRow : MonoBehaviour
{
    /// <summary>
    /// Static: one handler for all rows, and assigning replaces the one before; it outlives scene
    /// loads.
    /// </summary>
    public static Action<UIFormationRow> EventOnClicked = null;

    public UILabel m_shirtNumberLabel;
    public UILabel m_nameLabel;
    public UILabel m_positionLabel;
    public UILabel m_skillLabel;
    public UISprite m_background;
    public UISprite m_energySprite;
    public GameObject m_injuredIcon;
    public GameObject m_bannedIcon;

    public Color m_startingColor = Color.white;
    public Color m_benchedColor = Color.grey;
    public Color m_unavailableColor = Color.red;

    /// <summary>
    /// The full width is read from the sprite the first time, with -1 meaning not read yet; later
    /// widths scale it, not the current width.
    /// </summary>
    private int m_energyWidth = -1;

    public PlayerData PlayerInfo { get; private set; }
    public FullTeamData TeamData { get; private set; }

    #region Setup
    public void Setup(PlayerData info, FullTeamData teamData)
    {
        Setup(info, teamData, null);
    }

    public void Setup(PlayerData info, FullTeamData teamData, UIPlayersShopComponent shopComponent)
    {
        PlayerInfo = info;
        TeamData = teamData;

        m_nameLabel.text = info.GetFullName();
        m_positionLabel.text = info.BestPosition.ToString();
        // The raw skill sum is shown.
        m_skillLabel.text = info.GetSkillSum().ToString();
        m_injuredIcon.SetActive(info.DynamicInfo.IsInjured);
        m_bannedIcon.SetActive(info.DynamicInfo.IsBanned);

        RefreshShirtNumber();
        SetEnergyWidth(info.DynamicInfo.GetEnergyPercentage());
    }

    public void RefreshShirtNumber()
    {
        m_shirtNumberLabel.text = PlayerInfo.shirtNumber.ToString();
    }

    // -1 in the lineup, int.MaxValue unavailable (injured or banned), else the place on the bench.
    public void UpdateLineupState(int benchIndex)
    {
        // Checked first, as int.MaxValue would otherwise count as a place on the bench.
        if (benchIndex == int.MaxValue)
        {
            m_background.color = m_unavailableColor;
        }
        else
        {
            m_background.color = benchIndex < 0 ? m_startingColor : m_benchedColor;
        }
    }
    #endregion

    #region Energy
    // Grows the energy bar from its old width to the player's energy now.
    public void AnimateEnergyBar(float duration)
    {
        // The width before the update is where the growth starts.
        int from = m_energySprite.width;
        SetEnergyWidth(PlayerInfo.DynamicInfo.GetEnergyPercentage());
        // Stops a growth still running so two do not fight over the width.
        StopAllCoroutines();
        StartCoroutine(GrowRoutine(from, m_energySprite.width, duration));
    }

    private void SetEnergyWidth(float percentage)
    {
        if (m_energyWidth < 0)
        {
            m_energyWidth = m_energySprite.width;
        }
        // The energy is a 0-1 fraction: a full width of 120 at 0.5 gives 60.
        m_energySprite.SetDimensions(Mathf.RoundToInt(m_energyWidth * Mathf.Clamp01(percentage)), m_energySprite.height);
    }

    private System.Collections.IEnumerator GrowRoutine(int from, int to, float duration)
    {
        // A duration of 0 or less skips the loop and sets the end width at once.
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            m_energySprite.SetDimensions(Mathf.RoundToInt(Mathf.Lerp(from, to, time / duration)), m_energySprite.height);
            yield return null;
        }
        // Sets the exact end width, since the last frame's lerp stops short of it.
        m_energySprite.SetDimensions(to, m_energySprite.height);
    }
    #endregion

    #region Label size
    // The name shrunk until it fits the label's width.
    public float GetLabelHeight()
    {
        // Shrinks one point at a time, down to 1 at the least. The smaller size stays on the label
        // for later calls.
        while (m_nameLabel.fontSize > 1 && m_nameLabel.printedSize.x > m_nameLabel.width)
        {
            m_nameLabel.fontSize--;
        }
        return m_nameLabel.printedSize.y;
    }

    // All rows take the smallest row's name size (null: the row keeps its own).
    public void AdaptToLabelSize(UILabel label)
    {
        if (label != null)
        {
            // The row takes the given label's font size.
            m_nameLabel.fontSize = label.fontSize;
        }
    }
    #endregion

    /// <summary>
    /// NGUI sends OnClick to the object when it is tapped.
    /// </summary>
    private void OnClick()
    {
        if (EventOnClicked != null)
        {
            EventOnClicked(this);
        }
    }
}
