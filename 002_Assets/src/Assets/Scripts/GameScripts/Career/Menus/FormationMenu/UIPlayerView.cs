using UnityEngine;

/// <summary>
/// The header's player: his name and number with his team's name.
/// </summary>
public class UIPlayerView : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_shirtNumberLabel;
    public UILabel m_teamLabel;

    public void Setup(PlayerData player, FullTeamData team)
    {
        // A null player leaves the name and number blank. The team must not be null.
        m_nameLabel.text = player != null ? player.GetFullName() : string.Empty;
        m_shirtNumberLabel.text = player != null ? player.shirtNumber.ToString() : string.Empty;
        m_teamLabel.text = team.name;
    }
}
