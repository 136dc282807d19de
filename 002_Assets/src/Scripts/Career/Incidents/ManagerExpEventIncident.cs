/// <summary>
/// The manager gains the incident's first value of experience (and may level up).
/// </summary>
public class ManagerExpEventIncident : Incident
{
	public ManagerExpEventIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		bool levelChanged;
		// The incident's first value is cast to int, dropping any fraction (150.7 gives 150
		// experience), and levelChanged reports whether the manager's level moved.
		CareerManager.PlayerData.ManagerData.IncreaseExperience((int)IncidentData.incidentNumValue1, out levelChanged);
		CareerManager.PlayerData.SaveManagerData();
		// Only a level change queues the LevelUpInfo incident, tied to this incident's
		// competition, after the new manager data is saved.
		if (levelChanged)
			CareerManager.AddInfoIncident(IncidentData.EIncidentType.LevelUpInfo, RelevantCompetitionId);

		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {((int)IncidentData.incidentNumValue1).ToString()};
	}

	public override string GetInfoRowString()
	{
		return "+ " + (int)IncidentData.incidentNumValue1;
	}
}
