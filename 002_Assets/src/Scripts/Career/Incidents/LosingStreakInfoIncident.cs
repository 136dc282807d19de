/// <summary>
/// After the base trigger, a Yes response opens the career shop menu with argument 3.
/// </summary>
public class LosingStreakInfoIncident : Incident
{
	public LosingStreakInfoIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		base.TriggerEvent(response);
		if (response == IncidentData.EIncidentResponse.Yes)
			MenuHandler.Instance.GotoCareerShopMenu(3);
	}
}
