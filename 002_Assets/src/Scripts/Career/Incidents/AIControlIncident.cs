/// <summary>
/// For incidents that are triggered for a specific match
/// </summary>
public class AIControlIncident : Incident
{
	/// <summary>
	/// The constructor does no setup of its own.
	/// </summary>
	public AIControlIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		// The flag is set on every trigger, whatever the response is.
		CareerManager.IsUnderAIControl = true;

		base.TriggerEvent(response);
	}

	public override void UpdateActiveIncident(Fixtures lastPlayedPlayerRound, bool decrementDuration)
	{
		base.UpdateActiveIncident(lastPlayedPlayerRound, decrementDuration);

		// The flag is recomputed after the base update. It stays set while incidentDuration is
		// above zero and clears at zero or below, so 1 gives true and 0 gives false.
		CareerManager.IsUnderAIControl = IncidentData.incidentDuration > 0;
	}

	protected override string[] GetStringArgs()
	{
		// The duration is the only description argument.
		return new string[] {this.IncidentDuration.ToString()};
	}

	public override string GetInfoRowString()
	{
		return string.Format(LanguageManager.Instance.GetTextValue("Incident.AIControl"), this.IncidentDuration.ToString());
	}
}
