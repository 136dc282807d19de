/*
 * Applies the skill modifiers stored for this incident's id to every squad player with dynamic
 * info, for the incident's duration, then saves the team before the base trigger runs.
 */
using System.Collections.Generic;

/// <summary>
/// The whole squad gets the incident's skill modifiers for its rounds.
/// </summary>
public class PlayerSkillEventIncident : Incident
{
	public PlayerSkillEventIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		List<PlayerSkillModifierData> modifiers = DatabaseManager.Instance.GetSkillModifierForIncident(IncidentData.id);
		foreach (PlayerData player in CareerManager.PlayerData.Team.Players) {
			// Players without dynamic info are skipped.
			if (player.DynamicInfo != null)
				player.DynamicInfo.AddModification(modifiers, IncidentDuration);
		}

		CareerManager.PlayerData.Team.SavePlayerTeam();
		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {IncidentDuration.ToString()};
	}
}
