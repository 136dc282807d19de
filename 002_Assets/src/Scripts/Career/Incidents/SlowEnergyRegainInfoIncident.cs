/// <summary>
/// After the base trigger, a Yes response opens the career shop menu with argument 1.
/// </summary>
public class SlowEnergyRegainInfoIncident : Incident
{
	public SlowEnergyRegainInfoIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		base.TriggerEvent(response);
		if (response == IncidentData.EIncidentResponse.Yes)
			MenuHandler.Instance.GotoCareerShopMenu(1);
	}
}
