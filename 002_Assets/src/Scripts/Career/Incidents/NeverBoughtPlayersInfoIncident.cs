/// <summary>
/// After the base trigger, a Yes response opens the career shop menu with argument 3.
/// </summary>
public class NeverBoughtPlayersInfoIncident : Incident
{
	public NeverBoughtPlayersInfoIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		base.TriggerEvent(response);
		if (response == IncidentData.EIncidentResponse.Yes)
			MenuHandler.Instance.GotoCareerShopMenu(3);
	}
}
