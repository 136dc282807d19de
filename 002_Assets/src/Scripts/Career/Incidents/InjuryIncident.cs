/*
 * Setup picks a random uninjured player of the player's team who has dynamic info, and fails if
 * there is none. TriggerEvent, on any response, injures him for incidentNumValue1 rounds cast to
 * an int and saves the team.
 */
using UnityEngine;

/// <summary>
/// A player is injured for the incident's first value of rounds.
/// </summary>
public class InjuryIncident : Incident
{
	private PlayerData m_player;

	public InjuryIncident()
	{
	}

	public override bool Setup()
	{
		var players = CareerManager.PlayerData.Team.Players.FindAll(p => p.DynamicInfo != null && !p.DynamicInfo.IsInjured);
		m_player = players.Count > 0 ? players[Random.Range(0, players.Count)] : null;
		return m_player != null;
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		// Draws a player if none was picked; if none qualifies, only the base handling runs.
		if (m_player == null)
			Setup();

		if (m_player != null) {
			m_player.DynamicInfo.SetInjured((int)IncidentData.incidentNumValue1);
			CareerManager.PlayerData.Team.SavePlayerTeam();
		}
		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {m_player != null ? m_player.GetFullName() : string.Empty, ((int)IncidentData.incidentNumValue1).ToString()};
	}

	public override string GetIconSpriteName()
	{
		return "CAREER_OVERVIEW_icon_injury";
	}
}
