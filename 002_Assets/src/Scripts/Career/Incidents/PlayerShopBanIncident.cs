/// <summary>
/// The club may not buy players for the incident's rounds.
/// </summary>
public class PlayerShopBanIncident : Incident
{
	public PlayerShopBanIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		// The shop closes when the incident triggers, and the updates reopen it.
		CareerManager.IncidentFlags.PlayerShopOpen = false;
		base.TriggerEvent(response);
	}

	public override void UpdateActiveIncident(Fixtures lastPlayedPlayerRound, bool decrementDuration)
	{
		base.UpdateActiveIncident(lastPlayedPlayerRound, decrementDuration);
		// The flag is reset on every update, so it stays false while rounds remain and turns true
		// once the duration is zero or below.
		CareerManager.IncidentFlags.PlayerShopOpen = IncidentDuration <= 0;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {IncidentDuration.ToString()};
	}
}
