/// <summary>
/// Triggering inserts the preseason through CareerManager before the base trigger runs. The
/// description takes no arguments.
/// </summary>
public class PreseasonInfoIncident : Incident
{
	public PreseasonInfoIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		CareerManager.InsertPreseason();
		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		return new string[0];
	}
}
