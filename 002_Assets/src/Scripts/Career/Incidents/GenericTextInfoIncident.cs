/// <summary>
/// Shows the incident's stored description text as it is, without filling in any arguments.
/// </summary>
public class GenericTextInfoIncident : Incident
{
	public GenericTextInfoIncident()
	{
	}

	public override string GetParsedDescriptionString()
	{
		return this.IncidentData.description;
	}
}
