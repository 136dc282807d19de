/*
 * Fills the details panel for one player and shows it at once. Show stores the player and writes
 * his name, team, age, best position, seven skills, energy percentage and availability. It then
 * activates the object and shows the component instantly.
 */
using UnityEngine;

/// <summary>
/// The selected player's details on the formation screens: name, age, position, skills, energy and availability.
/// </summary>
public class UIPlayerInfo : MenuComponent
{
    public UILabel m_nameLabel;
    public UILabel m_teamLabel;
    public UILabel m_ageLabel;
    public UILabel m_positionLabel;
    public UILabel m_skillsLabel;
    public UILabel m_energyLabel;
    public UILabel m_statusLabel;

    public PlayerData Player { get; private set; }

    public void Show(PlayerData player, FullTeamData team)
    {
        Player = player;
        PlayerDynamicInfo info = player.DynamicInfo;

        m_nameLabel.text = player.GetFullName(false);
        m_teamLabel.text = team.name;
        m_ageLabel.text = player.age.ToString();
        m_positionLabel.text = player.BestPosition.ToString();
        m_skillsLabel.text = string.Format("SPD {0}\nSTR {1}\nTAC {2}\nTEC {3}\nPAS {4}\nSHO {5}\nHEA {6}", player.speed, player.strength, player.tackling, player.technique, player.passing, player.shooting, player.heading);
        // Energy is a 0-1 fraction here, so for example 0.734 shows as "73%".
        m_energyLabel.text = Mathf.RoundToInt(info.GetEnergyPercentage() * 100f) + "%";
        // Injury takes precedence over a ban: a player who is both injured and banned shows only
        // his injury rounds. A player who is neither leaves the label empty.
        m_statusLabel.text = info.IsInjured ? "Injured: " + info.InjuryRounds : (info.IsBanned ? "Banned: " + info.CardRounds : string.Empty);

        gameObject.SetActive(true);
        ShowInstant();
    }
}
