/// <summary>
/// The squad may not be changed for the incident's rounds.
/// </summary>
public class SquadBanIncident : Incident
{
	public SquadBanIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		// Triggering closes the squad menu. Each later update reopens it only once the duration is
		// at zero or below.
		CareerManager.IncidentFlags.SquadMenuOpen = false;
		base.TriggerEvent(response);
	}

	public override void UpdateActiveIncident(Fixtures lastPlayedPlayerRound, bool decrementDuration)
	{
		base.UpdateActiveIncident(lastPlayedPlayerRound, decrementDuration);
		// Recomputed on every update from the remaining duration.
		CareerManager.IncidentFlags.SquadMenuOpen = IncidentDuration <= 0;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {IncidentDuration.ToString()};
	}
}
