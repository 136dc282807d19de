/*
 * Bans one random squad player for the incident's duration with a red card. Setup picks among
 * players that have dynamic info and aren't banned yet, and fails when there are none.
 * TriggerEvent repeats that pick if no player was kept, then records the card and saves the team.
 */
using UnityEngine;

/// <summary>
/// A player is banned (a red card on review) for the incident's rounds.
/// </summary>
public class PlayerBanIncident : Incident
{
	private PlayerData m_player;

	public PlayerBanIncident()
	{
	}

	public override bool Setup()
	{
		var players = CareerManager.PlayerData.Team.Players.FindAll(p => p.DynamicInfo != null && !p.DynamicInfo.IsBanned);
		// Random.Range with int bounds excludes the upper one, so the index stays inside the list.
		m_player = players.Count > 0 ? players[Random.Range(0, players.Count)] : null;
		return m_player != null;
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		if (m_player == null)
			Setup();

		if (m_player != null) {
			m_player.DynamicInfo.ReceivedCard(FoulCheck.ECardType.RedCard, CareerManager.CurrentRoundNum, IncidentDuration);
			CareerManager.PlayerData.Team.SavePlayerTeam();
		}
		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {IncidentDuration.ToString(), m_player != null ? m_player.GetFullName() : string.Empty};
	}
}
