/*
 * Gives the team's best player, picked by Setup, the skill modifiers stored for this incident's id
 * for the incident's duration. TriggerEvent repeats Setup if no player was kept, and saves the
 * team even when none was found.
 */
using System.Collections.Generic;

/// <summary>
/// A player is rewarded: on yes he gets the incident's skill modifiers for its rounds.
/// </summary>
public class RewardPlayerIncident : Incident
{
	private PlayerData m_player;

	public RewardPlayerIncident()
	{
	}

	public override bool Setup()
	{
		m_player = CareerManager.PlayerData.Team.GetBestPlayer();
		return m_player != null;
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		if (m_player == null)
			Setup();

		List<PlayerSkillModifierData> modifiers = DatabaseManager.Instance.GetSkillModifierForIncident(IncidentData.id);
		if (m_player != null && m_player.DynamicInfo != null)
			m_player.DynamicInfo.AddModification(modifiers, IncidentDuration);

		CareerManager.PlayerData.Team.SavePlayerTeam();
		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		// The name is empty when no player was found.
		return new string[] {m_player != null ? m_player.GetFullName() : string.Empty};
	}
}
